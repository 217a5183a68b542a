using System;
using System.Diagnostics;

namespace MuxBase
{
    /// <summary>
    /// CMuxBase
    /// </summary>
    public class CMuxBase : MuxWNotice
    {

        /// <summary>
        /// Error用コールバックデリゲート
        /// </summary>
        private ErrorDelegate errDelegate;

        /// <summary>
        /// Error用コールバックデリゲートプロパティ
        /// </summary>
        public ErrorDelegate ErrDelegate
        {
            get { return errDelegate; }
        }
        
        /// <summary>
        /// Warnings go to the base class delegate, and errors go to the delegate stored here.
        /// </summary>
        public CMuxBase(ErrorDelegate EDelegate, WarningDelegate WDelegate)
            : base(WDelegate)
        {
            errDelegate = EDelegate;
        }

        /// <summary>
        /// Same slot layout as the warning helper: message i goes to slot 5 + i, that is,
        /// placeholder {5} onward.
        /// </summary>
        private void setErrorInfo(MuxCommon.MuxStatusCode MSCode, float per, string fileName, params string[] message)
        {
            //引数可変configに対する処理。不定長で参照でなくコピーしているのでこんなことをする
            string[] baseprm = CreateBasePram();

            for (int i = 0; i < message.Length; i++)
            {
                baseprm[5 + i] = message[i];
            }
            SetErrorInfo(MSCode, baseprm, per, fileName);

        }


        /// <summary>
        /// write error log
        /// </summary>
        /// <param name="MSCode">message code</param>
        /// <param name="str5">5nd message</param>
        public void SetErrorInfo(MuxCommon.MuxStatusCode MSCode, String str5)
        {
            // Overloads without a percentage pass 0 and an empty file name.
            setErrorInfo(MSCode, 0, "", str5);

        }

        /// <summary>
        /// write error log
        /// </summary>
        /// <param name="MSCode">message code</param>
        /// <param name="str5">5nd message</param>
        /// <param name="str6">6nd message</param>
        public void SetErrorInfo(MuxCommon.MuxStatusCode MSCode, String str5, String str6)
        {
            setErrorInfo(MSCode, 0, "", str5, str6);

        }

        /// <summary>
        /// write error log
        /// </summary>
        /// <param name="MSCode">message code</param>
        /// <param name="str5">5nd message</param>
        /// <param name="str6">6nd message</param>
        /// <param name="str7">7nd message</param>
        public void SetErrorInfo(MuxCommon.MuxStatusCode MSCode, String str5, String str6, String str7)
        {
            setErrorInfo(MSCode, 0, "", str5, str6, str7);
        }

        /// <summary>
        /// write error log
        /// </summary>
        /// <param name="MSCode">message code</param>
        /// <param name="str5">5nd message</param>
        /// <param name="str6">6nd message</param>
        /// <param name="str7">7nd message</param>
        /// <param name="str8">8nd message</param>
        public void SetErrorInfo(MuxCommon.MuxStatusCode MSCode, String str5, String str6, String str7, String str8)
        {
            setErrorInfo(MSCode, 0, "", str5, str6, str7, str8);

        }


        /// <summary>
        /// write error log
        /// </summary>
        /// <param name="MSCode">message code</param>
        /// <param name="str5">5nd message</param>
        /// <param name="per">percentage</param>
        /// <param name="fileName">FileName</param>
        public void SetErrorInfo(MuxCommon.MuxStatusCode MSCode, String str5, float per, string fileName)
        {
            setErrorInfo(MSCode, per, fileName, str5);

        }

        /// <summary>
        /// write error log
        /// </summary>
        /// <param name="MSCode">message code</param>
        /// <param name="str5">5nd message</param>
        /// <param name="str6">6nd message</param>
        /// <param name="per">percentage</param>
        /// <param name="fileName">FileName</param>
        public void SetErrorInfo(MuxCommon.MuxStatusCode MSCode, String str5, String str6, float per, string fileName)
        {
            setErrorInfo(MSCode, per, fileName, str5, str6);

        }

        /// <summary>
        /// write error log
        /// </summary>
        /// <param name="MSCode">message code</param>
        /// <param name="str5">5nd message</param>
        /// <param name="str6">6nd message</param>
        /// <param name="str7">7nd message</param>
        /// <param name="per">percentage</param>
        /// <param name="fileName">FileName</param>
        public void SetErrorInfo(MuxCommon.MuxStatusCode MSCode, String str5, String str6, String str7, float per, string fileName)
        {
            setErrorInfo(MSCode, per, fileName, str5, str6, str7);

        }

        /// <summary>
        /// write error log
        /// </summary>
        /// <param name="MSCode">message code</param>
        /// <param name="str5">5nd message</param>
        /// <param name="str6">6nd message</param>
        /// <param name="str7">7nd message</param>
        /// <param name="str8">8nd message</param>
        /// <param name="per">percentage</param>
        /// <param name="fileName">FileName</param>
        public void SetErrorInfo(MuxCommon.MuxStatusCode MSCode, String str5, String str6, String str7, String str8, float per, string fileName)
        {
            setErrorInfo(MSCode, per, fileName, str5, str6, str7, str8);

        }

        /// <summary>
        /// SetErrorInfo
        /// </summary>
        /// <param name="mp"></param>
        public void SetErrorInfo(MuxApplicationException mp)
        {
            // Forwards the exception's prepared StatusInfo unchanged, with no template lookup.
            ErrDelegate(mp.MuxErrorInfo);
        }


        /// <summary>
        /// write error log
        /// </summary>
        /// <param name="MSCode">message code</param>
        /// <param name="InfoString"></param>
        public void SetErrorInfo(MuxCommon.MuxStatusCode MSCode, String[] InfoString)
        {
            // Defaults match the string overloads: 0 percent and an empty file name.
            SetErrorInfo(MSCode, InfoString, 0.0f, "");

        }

        /// <summary>
        /// write error log
        /// </summary>
        /// <param name="MSCode">message code</param>
        /// <param name="InfoString"></param>
        /// <param name="per">parsent</param>
        /// <param name="fileName"></param>
        public void SetErrorInfo(MuxCommon.MuxStatusCode MSCode, String[] InfoString, float per, string fileName)
        {


            MuxCommon.StatusInfo ErrorInfo;

            try
            {
                ErrorInfo.StatusNum = MSCode;
                ErrorInfo.ResultTemplate1 = null;
                ErrorInfo.ResultTemplate2 = null;
                ErrorInfo.Percentage = per;
                ErrorInfo.FileName = fileName;

                

                //引数不正なDLLの呼び出し、エラー元が確認できなくなるのを防止する
                if (InfoString.Length > 2)
                {
                    if (InfoString[0] == null || InfoString[0].Trim() == "")
                    {
                        InfoString[0] = this.GetType().Module.Name;
                    }
                    if (InfoString[1] == null || InfoString[1].Trim() == "")
                    {
                        InfoString[1] = this.GetType().Name;
                    }
                    if (InfoString[2] == null || InfoString[2].Trim() == "")
                    {
                        StackTrace trace = new StackTrace();
                        // Frame 1 is the direct caller, which is the private setErrorInfo helper
                        // when one of the string overloads was used.
                        InfoString[2] = trace.GetFrame(1).GetMethod().Name;
                    }
                }

                //エラー情報をエラーハンドラに送信
                String info = Enum.GetName(typeof(MuxCommon.MuxStatusCode), MSCode);
                StatusCodeTableInfo ctInfo = (StatusCodeTableInfo)statusCodeTable[info];
                if (ctInfo != null)
                {
                    if (ctInfo.Template1 != null)
                    {
                        ErrorInfo.ResultTemplate1 = String.Format(ctInfo.Template1, InfoString);
                    }
                    else
                    {
                        // Thrown inside the try block, so a missing Template1 ends up as the
                        // MUX_SN_E_EXCEPTION notice in the catch block.
                        throw null;
                    }
                    if (ctInfo.Template2 != null)
                    {
                        ErrorInfo.ResultTemplate2 = String.Format(ctInfo.Template2, InfoString);
                    }
                }
                else
                {
                    //見つからなければこのエラーを吐く
                    ErrorInfo.ResultTemplate1 = String.Format("StatusCodeTable.xml Code:[{0}] Not Found", Enum.GetName(typeof(MuxCommon.MuxStatusCode), MSCode));

                }

                // If this delegate call itself throws, the catch block calls the delegate a second
                // time with the exception notice.
                ErrDelegate(ErrorInfo);


            }
            catch (Exception)
            {

                // Every StatusInfo field is reassigned here, so the struct is complete even if the
                // try block failed partway.
                ErrorInfo.StatusNum = MuxCommon.MuxStatusCode.MUX_SN_E_EXCEPTION;

                ErrorInfo.ResultTemplate1 = String.Format("StatusCodeTable.xml Error Code:[{0}] ", Enum.GetName(typeof(MuxCommon.MuxStatusCode), MSCode));
                
                ErrorInfo.ResultTemplate2 = "";
                // A percentage of -1 marks this fallback notice, as distinct from the 0 that
                // normal error calls send.
                ErrorInfo.Percentage = -1;
                ErrorInfo.FileName = "";
                ErrDelegate(ErrorInfo);



            }
        }

    }
}

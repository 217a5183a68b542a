using System;
using System.Diagnostics;

namespace MuxBase
{
    /// <summary>
    /// 警告通知クラス
    /// </summary>
    public class MuxWNotice : MuxNotice
    {

        /// <summary>
        /// Warning用コールバックデリゲート
        /// </summary>
        public WarningDelegate wngDelegate;

        /// <summary>
        /// Warning用コールバックデリゲートプロパティ
        /// </summary>
        public WarningDelegate WngDelegate
        {
            get { return wngDelegate; }
        }

        public MuxWNotice(WarningDelegate WDelegate)
        {
            wngDelegate = WDelegate;
        }


        /// <summary>
        /// Copies the variadic message strings into a fresh base parameter array so the caller's
        /// params array is never modified. Message i lands at slot 5 + i, so str5 fills format
        /// placeholder {5}, str6 fills {6}, and so on. The array from CreateBasePram must therefore
        /// hold at least 5 + message.Length entries.
        /// </summary>
        private int internalWarning(MuxCommon.MuxStatusCode MSCode, float per, string fileName, params string[] message)
        {
            //引数可変configに対する処理。不定長で参照でなくコピーしているのでこんなことをする
            string[] baseprm = CreateBasePram();

            for (int i = 0; i < message.Length; i++)
            {
                // Slots 0 to 4 are left as CreateBasePram set them. Slots 0 to 2 are filled in
                // later by InternalWarning if they are blank.
                baseprm[ 5 + i] = message[i];
            }
            return InternalWarning(MSCode, baseprm, per, fileName);

        }

        /// <summary>
        /// InternalWarning
        /// </summary>
        /// <param name="MSCode"></param>
        /// <param name="InfoString"></param>
        /// <returns></returns>
        public int InternalWarning(MuxCommon.MuxStatusCode MSCode, string[] InfoString)
        {
            // Forwards with a percentage of 0 and an empty file name, the same defaults the string
            // overloads pass.
            return InternalWarning(MSCode, InfoString, 0.0f, "");

        }

        /// <summary>
        /// InternalWarning
        /// </summary>
        /// <param name="MSCode"></param>
        /// <param name="InfoString"></param>
        /// <param name="per"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public int InternalWarning(MuxCommon.MuxStatusCode MSCode, string[] InfoString, float per, string fileName)
        {
            MuxCommon.StatusInfo WarningInfo;
            WarningInfo.StatusNum = MSCode;
            WarningInfo.ResultTemplate1 = null;
            WarningInfo.ResultTemplate2 = null;
            WarningInfo.Percentage = per;
            WarningInfo.FileName = fileName;

            //引数不正なDLLの呼び出し、エラー元が確認できなくなるのを防止する
            if (InfoString[0] == null || InfoString[0].Trim() == "")
            {
                // Blank slots 0 to 2 are replaced with the module name, the concrete type name,
                // and the calling method name. This keeps the message showing where it came from
                // even when the caller passes nothing.
                InfoString[0] = this.GetType().Module.Name;
            }
            if (InfoString[1] == null || InfoString[1].Trim() == "")
            {
                InfoString[1] = this.GetType().Name;
            }
            if (InfoString[2] == null || InfoString[2].Trim() == "")
            {
                StackTrace trace = new StackTrace();
                // Frame 1 is the method that called this one. For the string overloads, that is
                // the private internalWarning helper, not the public caller.
                InfoString[2] = trace.GetFrame(1).GetMethod().Name;
            }

            //エラー情報をエラーハンドラに送信
            String info = Enum.GetName(typeof(MuxCommon.MuxStatusCode), MSCode);
            // The table is keyed by the enum member name, not the numeric value, so renaming a
            // MuxStatusCode member breaks its lookup.
            StatusCodeTableInfo ctInfo = (StatusCodeTableInfo)statusCodeTable[info];
            if (ctInfo != null)
            {
                if (ctInfo.Template1 != null)
                {
                    // The string[] is passed as the object[] format arguments, so placeholder {n}
                    // takes InfoString[n]. A placeholder past the end of the array throws
                    // FormatException, and nothing here catches it.
                    WarningInfo.ResultTemplate1 = String.Format(ctInfo.Template1, InfoString);
                }
                else
                {
                    // A table entry without Template1 throws a NullReferenceException straight to
                    // the caller. No warning is sent in that case.
                    throw null;
                }
                if (ctInfo.Template2 != null)
                {
                    WarningInfo.ResultTemplate2 = String.Format(ctInfo.Template2, InfoString);
                }
            }
            else
            {
                // An unknown code still produces a warning, with ResultTemplate2 left null.
                WarningInfo.ResultTemplate1 = String.Format("StatusCodeTable.xml Code:[{0}] Not Found", Enum.GetName(typeof(MuxCommon.MuxStatusCode), MSCode));
            }

            return WngDelegate(WarningInfo);
            

        }


        

        
        /// <summary>
        /// write warning log
        /// </summary>
        /// <param name="MSCode">message code</param>
        /// <param name="str5">5nd message</param>
        /// <returns>return value from warning handler</returns>	
        public int InternalWarning(MuxCommon.MuxStatusCode MSCode, String str5)
        {
            // The string and percentage overloads below all route through internalWarning, so
            // their strings start at placeholder {5}.
            return internalWarning(MSCode, 0, "", str5);
        }

        /// <summary>
        /// write warning log
        /// </summary>
        /// <param name="MSCode">message code</param>
        /// <param name="str5">5nd message</param>
        /// <param name="str6">6nd message</param>
        /// <returns>return value from warning handler</returns>	
        public int InternalWarning(MuxCommon.MuxStatusCode MSCode, String str5, String str6)
        {
            return internalWarning(MSCode, 0, "", str5, str6);

        }

        /// <summary>
        /// write warning log
        /// </summary>
        /// <param name="MSCode">message code</param>
        /// <param name="str5">5nd message</param>
        /// <param name="str6">6nd message</param>
        /// <param name="str7">7nd message</param>
        /// <returns>return value from warning handler</returns>	
        public int InternalWarning(MuxCommon.MuxStatusCode MSCode, String str5, String str6, String str7)
        {
            return internalWarning(MSCode, 0, "", str5, str6, str7);
        }
        

        /// <summary>
        /// write warning log
        /// </summary>
        /// <param name="MSCode">message code</param>
        /// <param name="str5">5nd message</param>
        /// <param name="str6">6nd message</param>
        /// <param name="str7">7nd message</param>
        /// <param name="str8">8nd message</param>
        /// <returns>return value from warning handler</returns>	
        public int InternalWarning(MuxCommon.MuxStatusCode MSCode, String str5, String str6, String str7, String str8)
        {
            return internalWarning(MSCode, 0, "", str5, str6, str7, str8);

        }
        /// <summary>
        /// write warning log
        /// </summary>
        /// <param name="MSCode">message code</param>
        /// <param name="str5">5nd message</param>
        /// <param name="per">percentage</param>
        /// <param name="fileName">FileName</param>
        /// <returns>return value from warning handler</returns>	
        public int InternalWarning(MuxCommon.MuxStatusCode MSCode, String str5, float per, string fileName)
        {
            return internalWarning(MSCode, per, fileName, str5);
        }

        /// <summary>
        /// write warning log
        /// </summary>
        /// <param name="MSCode">message code</param>
        /// <param name="str5">5nd message</param>
        /// <param name="str6">6nd message</param>
        /// <param name="per">percentage</param>
        /// <param name="fileName">FileName</param>
        /// <returns>return value from warning handler</returns>	
        public int InternalWarning(MuxCommon.MuxStatusCode MSCode, String str5, String str6, float per, string fileName)
        {
            return internalWarning(MSCode, per, fileName, str5, str6);
        }

        /// <summary>
        /// write warning log
        /// </summary>
        /// <param name="MSCode">message code</param>
        /// <param name="str5">5nd message</param>
        /// <param name="str6">6nd message</param>
        /// <param name="str7">7nd message</param>
        /// <param name="per">percentage</param>
        /// <param name="fileName">FileName</param>
        /// <returns>return value from warning handler</returns>	
        public int InternalWarning(MuxCommon.MuxStatusCode MSCode, String str5, String str6, String str7, float per, string fileName)
        {
            return internalWarning(MSCode, per, fileName, str5, str6, str7);
        }

        /// <summary>
        /// write warning log
        /// </summary>
        /// <param name="MSCode">message code</param>
        /// <param name="str5">5nd message</param>
        /// <param name="str6">6nd message</param>
        /// <param name="str7">7nd message</param>
        /// <param name="str8">8nd message</param>
        /// <param name="per">percentage</param>
        /// <param name="fileName">FileName</param>
        /// <returns>return value from warning handler</returns>
        public int InternalWarning(MuxCommon.MuxStatusCode MSCode, String str5, String str6, String str7, String str8, float per, string fileName)
        {
            return internalWarning(MSCode, per, fileName, str5, str6, str7, str8);
        }



    }
}

using System;

using System.Reflection;
using System.Diagnostics;

#region ステータスコードマクロ
#if !MACRO_STATUSCUDE_DEFINED
using MuxCommon;
#endif

#endregion

namespace MuxBase
{
    #region Mux例外クラス
    /// <summary>
    /// 
    /// Mux例外クラス
    /// 
    /// (機能)  ステータスコードのエラー情報を保持し、　Exceptionクラスを継承している。
    /// (注意) 　なるべく、タイプするところはMuxAppExceptionではなく、ArgumentException等のシステムに標準であるものを使ってください
    /// 
    /// </summary>
    [Serializable()]
    public class MuxApplicationException :  System.ApplicationException
    {
        public MuxCommon.StatusInfo MuxErrorInfo;

        #region コンストラクタ

        public MuxApplicationException(System.Runtime.Serialization.SerializationInfo info,System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            MuxErrorInfo = (MuxCommon.StatusInfo)info.GetValue("muxErrorInfo", typeof(MuxCommon.StatusInfo));
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("muxErrorInfo", this.MuxErrorInfo);
        }


        public MuxApplicationException(MuxCommon.MuxStatusCode MSCode, string[] InfoString, float per, string fileName)
        {
            MuxErrorInfo = MuxNotice.ConvertString(MSCode, InfoString, per, fileName);
        }


        public MuxApplicationException(MuxCommon.StatusInfo errorStatus)
        {
            MuxErrorInfo = errorStatus;
            
                    
        }
        #endregion

    }
    #endregion


    #region MuxNotice

    public class MuxNotice
    {

        #region プロパティ

        protected string ExecPCName;
        public string ExecPCNameAndPort
        {
            get { return ExecPCName; }
            set { ExecPCName = value; }
        }

        #endregion

        #region ステータスコード変換フィールド
        //プログラム起動時にXMLからStatusCodeからメッセージが返却されるためのフィールド
        //XMLからの読み込みは静的コンストラクタで１回行われます。

        /// <summary>
        /// ハッシュテーブルのキーはStatusCodeの要素名とし
        /// 各要素はStatusCodeTableInfo
        /// </summary>
        protected static System.Collections.Hashtable statusCodeTable;
        protected class StatusCodeTableInfo
        {
            public MuxCommon.MuxStatusCode StatusNum;
            public string StatusString;
            public string Template1;
            public string Template2;
        }

        #endregion




        #region コンストラクタ

        //　コンストラクタ
        //
        //	プログラム起動直後の一回目のコンストラクタコール時にクラス変数の初期化
        //	・ステータスコードエラーメッセージ情報の作成
        //
        static MuxNotice()
        {
            try
            {
           
                //まずは全部に初期値をセット
                statusCodeTable = new System.Collections.Hashtable();
                Array enumList = Enum.GetValues(typeof(MuxCommon.MuxStatusCode));
                foreach (MuxCommon.MuxStatusCode enumNum in enumList)
                {
                    String enumName = Enum.GetName(Type.GetType("MuxCommon.MuxStatusCode"), enumNum);
                    StatusCodeTableInfo ctInfo = new StatusCodeTableInfo();
                    ctInfo.StatusNum = enumNum;
                    statusCodeTable[enumName] = ctInfo;
                }


                //言語別データセットからDataTableへ
                MuxCommon.MuxStatusCodeList muxStatusCodeList = new MuxCommon.MuxStatusCodeList();

                System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                // アセンブリのあるディレクトリを求める
                string dir = System.IO.Path.GetDirectoryName(myAssembly.Location);
                System.Xml.XmlReaderSettings xmlSettings = new System.Xml.XmlReaderSettings();
                xmlSettings.DtdProcessing = System.Xml.DtdProcessing.Prohibit;
                xmlSettings.XmlResolver = null;
                using (System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(System.IO.Path.Combine(dir, "StatusCodeTable.xml"), xmlSettings))
                {
                    muxStatusCodeList.ReadXml(xmlReader);
                }

                //それぞれのデータテーブルをステータスコードセットのDataTableへセットしていく
                for (int i = 0; i < muxStatusCodeList.MuxStatusCodeStrings.Count; i++)
                {
                    string name = muxStatusCodeList.MuxStatusCodeStrings[i].MuxStatusCodeName;
                    StatusCodeTableInfo ctInfo = (StatusCodeTableInfo)statusCodeTable[name];
                    if (ctInfo != null)
                    {
                        if (muxStatusCodeList.MuxStatusCodeStrings[i].IsStatusStringNull())
                        {
                            ctInfo.StatusString = null;
                        }
                        else
                        {
                            ctInfo.StatusString = muxStatusCodeList.MuxStatusCodeStrings[i].StatusString;
                        }

                        if (muxStatusCodeList.MuxStatusCodeStrings[i].IsTemplate1Null())
                        {
                            ctInfo.Template1 = null;
                        }
                        else
                        {
                            ctInfo.Template1 = muxStatusCodeList.MuxStatusCodeStrings[i].Template1;
                        }

                        if (muxStatusCodeList.MuxStatusCodeStrings[i].IsTemplate2Null())
                        {
                            ctInfo.Template2 = null;
                        }
                        else
                        {
                            ctInfo.Template2 = muxStatusCodeList.MuxStatusCodeStrings[i].Template2;
                        }
                    }
                }

            }
            catch (Exception)
            {
            }


        }

        #endregion

        //コンストラクタ
        public MuxNotice()
        {
        }





        #region 静的インターフェース
        //-------------------------------------------------
		//　Throwメソッド　（静的）
		//
		//	アプリケーション例外をスローします
		//
		//	参考：例外スロー先
		//		C#.NET　 : try  { }	  catch( MuxApplicationException ex ){ }
		//
		//　・戻り：なし
		//-------------------------------------------------
		public static void ThrowMuxErrS(MuxCommon.MuxStatusCode MSCode, string execPCNameAndPort,string str5)
		{
			throwMuxErrS(MSCode,execPCNameAndPort,0, "",str5);			
		}
        #endregion
        // -------------------------------------------------
        //  ThrowErrメソッド　（静的）
        //  ・戻り：なし
        // -------------------------------------------------
        private static void throwMuxErrS(MuxCommon.MuxStatusCode MSCode, string execPCNameAndPort,float per, string fileName,params string[] message)
        {
            //例外スロー


            //Exceptionクラスでは文章中に数字を代入する機能がないので
            //かならずStringで入り込ませる必要がある

            string[] prams = MuxNotice.CreateBasePramS(execPCNameAndPort);
            for (int i = 0; i < message.Length; i++)
            {
                prams[5 + i] = message[i];
            }
            throw new MuxApplicationException(MSCode, prams, per, fileName);
        }

        protected static string[] CreateBasePramS(string execPCNameAndPort)
        {
            //引数リストの引数１から４までを作成する
            string[] pram = new string[10];

            //  現在のメソッド名・クラス名・名前空間名を取得して
            //  それぞれを配列に代入する
            //
            //  配列①：	パターンファイルをdllとして作成した場合はそのdll名、
            //			プロジェクトのサイトとして実行した場合はプロジェクト名　を代入
            //  配列②：メソッドの所属するクラス名を代入
            //	配列③：ThrowErrメソッドをコールしたメソッド名を代入
            //	配列④：実行PC名（Fixにはlocalport)を代入

            //例外が出た瞬間を調べるわけ
            StackTrace st = new StackTrace();
            //トレースを３つ進めておいて　呼び出し元の動作履歴から再現して通知します
            StackFrame sf = st.GetFrame(3);
            //メソッド名取得
            MethodBase mb = sf.GetMethod();

            pram[0] = mb.ReflectedType.Module.Name;
            pram[1] = mb.ReflectedType.Name;
            pram[2] = mb.Name;
			pram[3] = execPCNameAndPort;

            //5以降格納（メッセージ発信部にはReserve情報があるため）
            for (int i = 4; i < pram.Length; i++)
            {
                pram[i] = "";
            }
            return pram;
        }



        protected string[] CreateBasePram()
        {
            //引数リストの引数１から４までを作成する
            string[] pram = new string[10];

		    //  現在のメソッド名・クラス名・名前空間名を取得して
		    //  それぞれを配列に代入する
		    //
		    //  配列①：	パターンファイルをdllとして作成した場合はそのdll名、
		    //			プロジェクトのサイトとして実行した場合はプロジェクト名　を代入
		    //  配列②：メソッドの所属するクラス名を代入
		    //	配列③：ThrowErrメソッドをコールしたメソッド名を代入
		    //	配列④：実行PC名（Fixにはlocalport)を代入

            //例外が出た瞬間を調べるわけ
            StackTrace st = new StackTrace();
            //トレースを３つ進めておいて　呼び出し元の動作履歴から再現して通知します
            StackFrame sf = st.GetFrame(3);
            //メソッド名取得
            MethodBase mb = sf.GetMethod();

		    pram[0] = mb.ReflectedType.Module.Name;
		    pram[1] = mb.ReflectedType.Name;
		    pram[2] = mb.Name;
		    pram[3] = ExecPCNameAndPort;

		    //5以降格納（メッセージ発信部にはReserve情報があるため）
            for (int i = 4; i < pram.Length; i++)
            {
                pram[i] = "";
            }
            return pram;
        }

        #region 文字列変換公開メソッド

        //補足　
        //
        //公開メソッド
        //　引数１　XMLから条件に合うデータを取り出し
        //　該当するデータに引数１の文字列配列を適用
        //


        #region XMLからの文字列取り出し・整形



        /// <summary>
        /// Enumから定義文字列と定義数値を取り出して
        /// その数値を
        /// </summary>
        /// <param name="MSCode"></param>
        /// <param name="InfoString"></param>
        /// <returns></returns>
        public static MuxCommon.StatusInfo ConvertString(MuxCommon.MuxStatusCode MSCode, string[] InfoString, float per, string fileName)
        {
            MuxCommon.StatusInfo statusInfo = new MuxCommon.StatusInfo();
            
            try
            {
                statusInfo.StatusNum = MSCode;
                statusInfo.ResultTemplate1 = null;
                statusInfo.ResultTemplate2 = null;
                statusInfo.Percentage = per;
                statusInfo.FileName = fileName;

                string selStatusCodeStr = Enum.GetName(typeof(MuxCommon.MuxStatusCode), MSCode);
                StatusCodeTableInfo sitable = (StatusCodeTableInfo)statusCodeTable[selStatusCodeStr];

                if (sitable != null)
                {
                    if (sitable.Template1 != null)
                    {
                        //文字列を成形
                        statusInfo.ResultTemplate1 = string.Format(sitable.Template1, InfoString);
                    }
                    else
                    {
                        throw new Exception("用意すべきコード定義がありません");
                    }

                    //二次メッセージあり
                    if (sitable.Template2 != null)
                    {
                        //文字列を成形
                        statusInfo.ResultTemplate2 = string.Format(sitable.Template2, InfoString);

                    }
                }
                else
                {
                    statusInfo.ResultTemplate1 = string.Format("StatusCodeTable.xml Code:[{0}] Not Found", Enum.GetName(typeof(MuxCommon.MuxStatusCode), MSCode));
                }
                
                return statusInfo;
            }
            catch
            {
                //上位から終了を求めていないので文字列で返しているだけ
                statusInfo.ResultTemplate1 = string.Format("StatusCodeTable.xml Err Status Code :[{0}] ", Enum.GetName(typeof(MuxCommon.MuxStatusCode), MSCode));
            }

            return statusInfo;
        }

        /// <summary>
        /// 外部公開メソッド
        /// 指定したステータスコードのステータスコードの文字列を返却します
        /// </summary>
        /// <param name="MSCode"></param>
        /// <returns></returns>
        public static string GetStatusString(MuxCommon.MuxStatusCode MSCode)
        {
            string selStatusCodeStr = Enum.GetName(typeof(MuxCommon.MuxStatusCode), MSCode);
            if (selStatusCodeStr == null)
            {
                return "";
            }
            StatusCodeTableInfo sitable = (StatusCodeTableInfo)statusCodeTable[selStatusCodeStr];
            return sitable.StatusString;
        }
        #endregion

        #endregion

        #region 非静的　
        //MuxNoticeクラスのインスタンスに

        #region 例外クラス継承したクラス投げ専用メソッド


        /// <summary>
        /// MuxApplicationException例外をスローします
        /// </summary>
        /// <param name="MSCode">専用のステータスコード</param>
        /// <param name="message">追加情報　有る限りすべてを記述のこと</param>
        private void throwMuxErr(MuxCommon.MuxStatusCode MSCode, float per, string fileName, params string[] message)
        {
            //例外スロー

            //Exceptionクラスでは文章中に数字を代入する機能がないので
            //かならずStringで入り込ませる必要がある

            string[] prams = CreateBasePram();
            for (int i = 0; i < message.Length; i++)
            {
                prams[5 + i] = message[i];
            }
            throw new MuxApplicationException(MSCode, prams,per,fileName); 
        } 
        #endregion

        #region 非致命的な通知を発行する奴ら
        
		//文言のための文字列を整形したステータス情報を形成する
        /// <param name="MSCode"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        private MuxCommon.StatusInfo detailMsg(MuxCommon.MuxStatusCode MSCode, float per, string fileName,params string[] message)
        {
            string[] prams = CreateBasePram();
            for (int i = 0; i < message.Length; i++)
            {
                prams[5 + i] = message[i];
            }
            return MuxNotice.ConvertString(MSCode, prams, per,fileName);

        }

        #region 詳細情報を返す外部向けメソッド

        /// <summary>
        /// ステータスコードの詳細メッセージを整形したステータス情報を返却します
        /// </summary>
        /// <param name="MSCode"></param>
        /// <param name="str5"></param>
        /// <param name="per"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public MuxCommon.StatusInfo GetDetailMsg(MuxCommon.MuxStatusCode MSCode, string str5, float per, string fileName)
        {
            return detailMsg(MSCode, per,fileName, str5);
        }

        public MuxCommon.StatusInfo GetDetailMsg(MuxCommon.MuxStatusCode MSCode, string str5, string str6, float per, string fileName)
        {
            return detailMsg(MSCode, per,fileName, str5, str6);
        }

        public MuxCommon.StatusInfo GetDetailMsg(MuxCommon.MuxStatusCode MSCode, string str5, string str6, string str7,float per,string fileName)
        {
            return detailMsg(MSCode, per, fileName, str5, str6, str7);
        }

        public MuxCommon.StatusInfo GetDetailMsg(MuxCommon.MuxStatusCode MSCode, string str5, string str6, string str7, string str8, float per,string fileName)
        {
            return detailMsg(MSCode, per, fileName, str5, str6, str7, str8);
        }

        #endregion

        #endregion

        #region 致命的な通知をする奴ら

        #region 進捗・ファイル名を持たない奴ら
        public void ThrowMuxErr(MuxCommon.MuxStatusCode MSCode, string str5)
        {
            throwMuxErr(MSCode, 0, "", str5);
        }

        public void ThrowMuxErr(MuxCommon.MuxStatusCode MSCode, string str5, string str6)
        {
            throwMuxErr(MSCode, 0, "", str5, str6);
        }

        public void ThrowMuxErr(MuxCommon.MuxStatusCode MSCode, string str5, string str6, string str7)
        {
            throwMuxErr(MSCode, 0, "", str5, str6, str7);
        }

        public void ThrowMuxErr(MuxCommon.MuxStatusCode MSCode, string str5, string str6, string str7, string str8)
        {
            throwMuxErr(MSCode, 0, "", str5, str6, str7, str8);
        }
        #endregion



        #region 進捗・ファイル名を持った奴ら

        public void ThrowMuxErr(MuxCommon.MuxStatusCode MSCode, string str5, float per, string fileName)
        {
            throwMuxErr(MSCode, per, fileName, str5);
        }

        public void ThrowMuxErr(MuxCommon.MuxStatusCode MSCode, string str5, string str6, float per, string fileName)
        {
            throwMuxErr(MSCode, per, fileName, str5, str6);
        }

        public void ThrowMuxErr(MuxCommon.MuxStatusCode MSCode, string str5, string str6, string str7, float per, string fileName)
        {
            throwMuxErr(MSCode, per, fileName, str5, str6, str7);
        }

        public void ThrowMuxErr(MuxCommon.MuxStatusCode MSCode, string str5, string str6, string str7, string str8, float per, string fileName)
        {
            throwMuxErr(MSCode, per, fileName, str5, str6, str7, str8);
        }
        #endregion

        #endregion

        #endregion

    }  //class MuxNotice

    #endregion
}

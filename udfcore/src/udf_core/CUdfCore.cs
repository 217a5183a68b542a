/*
 * Drives image creation from an interface file. Init loads the file and builds a CVolumeSpace.
 * Create needs a successful Init first; it hands the output names, layer break offset, volume and
 * notice object to CWorkThread, then runs CWorkThread.ThreadProc on a new thread or on the
 * caller's thread. Errors are gathered in one CErrorDetail and reported through SetErrorInfo.
 * Pause suspends or resumes the worker thread, and Dispose releases the loaded data.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using MuxBase;
using MuxCommon;

namespace udf_core
{
    public class CUdfCore : MuxBase.CMuxBase
    {
        private CErrorDetail m_pError;                         //エラー詳細Object
        private UdfCore.udf_image m_udf;
        /// <summary>
        /// Kept after Init so that Dispose can release it; m_udf is the udf_image it loaded.
        /// </summary>
        private CInterfaceFile m_udfIF;
        private CVolumeSpace m_volume;
        /// <summary>
        /// Set only when Create runs with bThread true; Pause depends on it.
        /// </summary>
        private Thread m_pThread;                   //処理スレッド
        public CUdfCore(ErrorDelegate pED, WarningDelegate pWD)
            : base(pED, pWD)
        {
            m_pError = new CErrorDetail(pED, pWD);
            m_pThread = null;
            m_udf = null;
            m_udfIF = null;
        }
        // Load the UDF interface file (the udf_image XML) and build the volume from it.
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Init(string pInterfaceFile)
        {
            m_udfIF = new CInterfaceFile(m_pError);
            // If Load fails, CreateVolume is never reached and the error list is reported with
            // STS_INIT_FAIL.
            if (m_udfIF.Load(pInterfaceFile))
            {
                m_udf = m_udfIF.Udf;
                CFileData root = m_udfIF.CreateFileData();
                // CreateVolume is attempted only with a non-null root. A null result from either
                // step makes the check below fail Init.
                m_volume = (root == null) ? null : m_udfIF.CreateVolume(root);
            }
            if (m_volume == null)
            {
                SetErrorInfo(MuxCommon.MuxStatusCode.STS_INIT_FAIL, m_pError.GetErrorList());
                return false;
            }
            return true;
        }
        // Create the image.
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Create(MuxBase.FS.CNotice notice, [MarshalAs(UnmanagedType.U1)]bool bThread)
        {
            string filenameImage = null;
            string image_digest = null;
            string filenameImage0 = null;
            string filenameImage0_digest = null;
            string filenameImage1 = null;
            string filenameImage1_digest = null;
            long lBP = 0;

            // 出力物の初期化
            if ((null == m_volume) || (null == m_udf))
            {
                m_pError.SetErrorList(CErrorDetail.FSBuilderErrorCode.STS_UN_INIT, this);
                SetErrorInfo(MuxCommon.MuxStatusCode.STS_INIT_FAIL, m_pError.GetErrorList());
                return false;
            }
            // 通知Objectが渡されていない場合の処理
            if (null == notice)
            {
                m_pError.SetErrorList(CErrorDetail.FSBuilderErrorCode.STS_INVALID_POINTER, this);
                SetErrorInfo(MuxCommon.MuxStatusCode.STS_INIT_FAIL, m_pError.GetErrorList());
                return false;
            }

            // Only the first row of output and the first row of layer_break_point are read. These
            // names, the break offset, the volume and the notice go to CWorkThread's static
            // setters before ThreadProc runs, because a ThreadStart delegate takes no arguments.
            filenameImage = m_udf.output[0].Filename_Image;
            image_digest = m_udf.output[0].Filename_Image_digest;
            filenameImage0 = m_udf.output[0].Filename_Image0;
            filenameImage0_digest = m_udf.output[0].Filename_Image0_digest;
            filenameImage1 = m_udf.output[0].Filename_Image1;
            filenameImage1_digest = m_udf.output[0].Filename_Image1_digest;

            // A positive LBN becomes a byte offset: it is multiplied by SECTOR and then increased
            // by 0x90000. A zero or negative value is passed on unchanged.
            lBP = m_udf.layer_break_point[0].LBN;
            if (lBP > 0)
            {
                lBP *= CDescriptorTag.SECTOR;
                lBP += 0x90000;
            }
            //Set information of file
            CWorkThread.SetImage(filenameImage,
                                 filenameImage0,
                                 filenameImage1,
                                 image_digest,
                                 filenameImage0_digest,
                                 filenameImage1_digest,
                                 lBP);
            //Set volume information
            CWorkThread.SetVolume(m_volume);

            //set notice
            CWorkThread.SetNotice(notice);
            //If you execute it by the thread
            if (bThread)
            {
                // スレッド生成、実行（ここでスレッド関数が起動される）
                m_pThread = new Thread(new ThreadStart(CWorkThread.ThreadProc));
                // In threaded mode Create returns true once the thread starts; the outcome of the
                // work is not part of this return value.
                m_pThread.Start();
            }
            //If not run on a thread, run thread function locally
            else
            {
                // Runs synchronously and returns only after ThreadProc ends. m_pThread stays null,
                // so a later Pause fails.
                m_pThread = null;
                CWorkThread.ThreadProc();
                // Result is read only after ThreadProc returns, so it reflects this run.
                return CWorkThread.Result;
            }
            return true;
        }
        //What is wrong?return.
        public virtual string GetLastError()
        {
            return m_pError.GetLastErrorDescription();
        }
        //Pause the thread
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Pause([MarshalAs(UnmanagedType.U1)]bool bPause)
        {
            //Whether there was a thread
            if (m_pThread == null)
            {
                // The recorded detail is STS_FILE_NOT_CREATE, reported with the status
                // STS_INIT_FAIL.
                m_pError.SetErrorList(CErrorDetail.FSBuilderErrorCode.STS_FILE_NOT_CREATE, this);
                SetErrorInfo(MuxCommon.MuxStatusCode.STS_INIT_FAIL, m_pError.GetErrorList());
                return false;
            }
            //It is a thread that pause or resume
            if (bPause)
            {
                // Suspend and Resume act directly on the worker thread started by Create.
                m_pThread.Suspend();
            }
            else
            {
                m_pThread.Resume();
            }
            return true;
        }
        //terminate name table
        public virtual void Dispose()
        {
            // Each reference is cleared after release, so a second Dispose does nothing. Any
            // exception stops the remaining releases and is discarded.
            try
            {
                //Shall also Discard
                if (m_udf != null)
                {
                    m_udf.Clear();
                    m_udf = null;
                }
                if (m_udfIF != null)
                {
                    m_udfIF.Dispose();
                    m_udfIF = null;
                }
                if (m_volume != null)
                {
                    m_volume.Dispose();
                    m_volume = null;
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        ///　与えられたファイルがSSIFかどうか判定する。
        /// </summary>
        /// <param name="fileID">入力ファイルID</param>
        /// <returns>true--指定されたファイルがSSIF.false--指定されたファイルがSSIFでない。</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        protected virtual bool IsSSIFFile(uint fileID)
        {
            UdfCore.udf_image.SSIF_fileRow[] pdr;
            int i;
            pdr = null;
            // Needs m_udf from a successful Init. Returns false when there is no SSIF_info row;
            // otherwise only the first row's file list is searched in order, returning true on the
            // first matching file_id.
            if (0 == m_udf.SSIF_info.Count)
            {
                return false;
            }
            pdr = m_udf.SSIF_info[0].GetSSIF_fileRows();
            for (i = 0; i < pdr.Length; i++)
            {
                if (pdr[i].file_id == fileID)
                {
                    return true;
                }
            }
            return false;

        }
    }
}

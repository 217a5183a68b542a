namespace MuxBase.FS
{
    /// <summary>
    /// Fileシステム処理中断処理、進捗表示のため
    /// コールバック用のCNoticeクラス
    ///  
    ///  派生クラスで
    ///    ・ProgressNotice 	オーバーライド ファイル書込み処理中プログレスバートラッキング
    ///    ・EndNotice	オーバーライド ファイル書込み処理完了
    ///  
    /// </summary>
    public abstract class CNotice
    {
        /// <summary>
        /// Abort only sets this flag; work stops only where the running code polls IsAborted.
        /// </summary>
        private bool m_abort;
        /// <summary>
        /// Set by End and read by IsEnd; EndNotice leaves it untouched.
        /// </summary>
        private bool m_end;

        //
        // Programe No.
        //

        private ProgNo m_progNo;

        //
        // Constructor
        //
        public CNotice()
        {
            m_abort = false;
            m_end = false;
            // PROG_NONE until SetProgNo is called.
            m_progNo = ProgNo.PROG_NONE;
        }


        // Fileシステム処理中 -- 進捗状況を表示する場合
        public abstract void ProgressNotice(uint dividend, uint divisor);

        // MuxBase内からのMediaReadError用
        public abstract void ProgressNoticeFile(byte layer, uint dividend, uint divisor, string pFile);

        // 中断
        public virtual void Abort()
        {
            m_abort = true;
        }

        //
        // Is Abort.
        //
        public virtual bool IsAborted()
        {
            return m_abort;
        }

        //
        // set ファイル名
        //
        public abstract void SetFileName(byte layer, string pFile);

        //
        // ファイル書込み処理完了
        //
        public abstract void EndNotice(EndCode endCode);

        //
        // End Notice.
        //
        public virtual void End()
        {
            m_end = true;
        }

        //
        // is End Notice.
        //
        public virtual bool IsEnd()
        {
            return m_end;
        }

        //
        // Get program no.
        //
        public virtual ProgNo GetProgNo()
        {
            return m_progNo;
        }

        //
        // Set program no.
        //
        public virtual void SetProgNo(ProgNo progNo)
        {
            m_progNo = progNo;
        }
    }
}

using System;

namespace MuxCommon
{
    /// <summary>
    /// エラー情報の構造体
    /// </summary>
    [Serializable]
    public struct StatusInfo
    {
        /// <summary>
        /// 状態コード
        /// </summary>
        public MuxStatusCode StatusNum;

        /// <summary>
        /// 詳細情報
        /// </summary>
        public string ResultTemplate1;

        /// <summary>
        /// 詳細情報
        /// </summary>
        public string ResultTemplate2;

        /// <summary>
        /// 進捗率
        /// </summary>
        public float Percentage;

        /// <summary>
        /// 対象ファイル名
        /// </summary>
        public string FileName;
    }
}

using MuxCommon;
using MuxBase;

namespace MuxBase
{
    /// <summary>
    /// MUX_Rom/ROM ディスク作成のコンポーネントの基本I/F
    /// </summary>
    public interface IMux 
    {
        /// <summary>
        /// GetMinorVersion
        /// </summary>
        /// <returns>バージョン文字列</returns>
        string GetMinorVersion();
    }

    /// <summary>
    /// MUX_BDの各コンポーネントの基本I/F
    /// </summary>
    public interface IMuxComp : IMux
    {
        /// <summary>
        /// 初期化を行う
        /// </summary>
        /// <returns>初期化結果</returns>
        bool Initialize();

        /// <summary>
        /// 進捗状況取得
        /// </summary>
        /// <param name="ExecuteStatusInfo">現在の進捗情報</param>
        /// <returns>処理状況</returns>
        ProgressRetCode GetProgress(out StatusInfo ExecuteStatusInfo);

        /// <summary>
        /// 終了処理
        /// </summary>
        /// <param name="millisecondsTimeout">タイムアウト（単位：ミリ秒）</param>
        /// <returns></returns>
        bool Termination(int millisecondsTimeout);

        /// <summary>
        /// ポーズ
        /// </summary>
        /// <returns>成功：true、　失敗：false</returns>
        bool Pause();

        /// <summary>
        /// Pause中の処理を再開する
        /// </summary>
        /// <returns>成功：true、　失敗：false</returns>
        bool Resume();

        /// <summary>
        /// キャンセル処理
        /// </summary>
        /// <returns>成功：true、　失敗：false</returns>
        bool Cancel();
    }

}

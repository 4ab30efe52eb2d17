using DsMonitor.Model;
using System.Windows;

namespace DsMonitor.ViewModel
{
    /// <summary>
    /// メッセージボックスを表示するためのイベントハンドラです。
    /// </summary>
    public delegate MessageBoxResult MessageBoxHandler(string key, params object[] args);

    /// <summary>
    /// MessageBoxの表示にイベントを使って表示を行うクラスです。
    /// </summary>
    public static class MessageBoxViewModel
    {
        /// <summary>
        /// ビューで登録されるメッセージ表示用のイベントハンドラ、
        /// コアは、このハンドラに登録されているメソッドを呼び出すことで、メッセージを表示します。
        /// </summary>
        public static event MessageBoxHandler Showing;

        /// <summary>
        /// デバックモードで実行されていて
        /// ビュー側がまだ実装されていない場合に、戻される値です。
        ///
        /// 既定では、OKが返されるように設定されています。
        /// </summary>
        public static MessageBoxResult DebugResult { get; set; }

        /// <summary>
        /// 既定値を設定します。
        /// </summary>
        static MessageBoxViewModel()
        {
            DebugResult = MessageBoxResult.OK;
        }

        /// <summary>
        /// メッセージボックスを表示します。
        ///
        /// ライブラリ側のコアなどはこのメソッドを明に呼び出して、表示します。
        /// </summary>
        /// <param name="key">表示文字列のキー</param>
        /// <param name="args">任意の引数</param>
        /// <returns>ボタンのクリック結果</returns>
        public static MessageBoxResult Show(string key, params object[] args)
        {
            // With no view subscribed, the call returns DebugResult without showing anything. By
            // default that is OK, so a Yes/No question will never read as Yes unless DebugResult
            // is changed.
            if (Showing != null)
            {
                // If several handlers are subscribed, all of them run, but only the last handler's
                // result is returned.
                return Showing(key, args);
            }
            return DebugResult;
        }

        /// <summary>
        /// 指定されたキーと、任意のユーザ定義引数から
        /// メッセージボックスで表示するテキストを作成します。
        /// </summary>
        /// <param name="key">メッセージを格納するキー</param>
        /// <param name="args">ユーザ定義引数</param>
        /// <returns>整形された文字列</returns>
        public static string GetMessageBoxText(string key, params object[] args)
        {
            string src = I18nRepository.Get("MessageBox", key);
            // The args fill the {0}, {1}… placeholders in the localized text. If the text refers
            // to an index that args does not supply, string.Format throws a FormatException.
            return string.Format(src, args);
        }

        /// <summary>
        /// メッセージボックスのキャプション(タイトル)を取得します。
        /// </summary>
        /// <returns>キャプション</returns>
        public static string GetMessageBoxTitle()
        {
            return I18nRepository.Get("MessageBox", "Title");
        }
    } // class MessageBoxViewModel
} // namespace DsMonitor.ViewModel

/*
 * Shows localized message boxes chosen by a message key. The text comes from MessageBoxViewModel,
 * formatted with the caller's args, and the caption is one shared title. The button, icon and
 * default result come from the messageBoxInfos table. The parameterless-owner Show uses the static
 * DefaultOwner when one is set, and the owner overload requires a window. A key missing from the
 * table still gets its text but uses a plain OK box with no icon.
 */
using DsMonitor.Model;
using DsMonitor.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows;

namespace DsMonitor.View
{
    /// <summary>
    /// 	メッセージボックスを表示するクラスです。
    ///
    /// 	このクラスの利用には DefaultOwner プロパティにオーナーウィンドウを設定しておく必要があります。
    /// 	(DefaultOwner プロパティが null の状態では、Show メソッドはオーナー無しで表示を行います)
    /// </summary>
    public static class MessageBoxView
    {
        /// <summary>
        /// 各キーに対する、MessageBoxのオプションを保持しています。
        /// </summary>
        private static Dictionary<string, MessageBoxInfo> messageBoxInfos = new Dictionary<string, MessageBoxInfo>()
        {
            // アプリケーションの二重起動メッセージ
            { "AlreadyRunningApplication", new MessageBoxInfo(MessageBoxButton.OK, MessageBoxImage.Exclamation)},
                
            // ワンタイムモードでの終了（設定完了）メッセージ
            { "OneTimeModeCompleted", new MessageBoxInfo(MessageBoxButton.OK, MessageBoxImage.Asterisk)},
            
            // ファームアップ実行時の確認メッセージ
            { "ConfirmFirmwareUpdate", new MessageBoxInfo(MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes)},
            
            // ファームアップを行わない場合のメッセージ
            { "NoUpdateFirmware", new MessageBoxInfo(MessageBoxButton.OK, MessageBoxImage.Exclamation)},
            
            // ファームアップのリトライ確認メッセージ
            { "ConfirmRetryFirmwareUpdate", new MessageBoxInfo(MessageBoxButton.YesNo, MessageBoxImage.Exclamation)},
            
            // ファームアップのリトライ無し終了メッセージ
            { "NoRetryFirmwareUpdate", new MessageBoxInfo(MessageBoxButton.OK, MessageBoxImage.Exclamation)},
            
            // ファームウェアが見つからなかった場合のメッセージ
            { "NotFoundFirmware", new MessageBoxInfo(MessageBoxButton.OK, MessageBoxImage.Exclamation)},
            
            // アプリケーション起動失敗(エラーが返された場合)の場合のメッセージ
            { "FailStartApplication", new MessageBoxInfo(MessageBoxButton.OK, MessageBoxImage.Hand)},

            // 注意メッセージ
            { "Caution", new MessageBoxInfo(MessageBoxButton.OK, MessageBoxImage.Exclamation)}
        };

        /// <summary>
        /// デフォルトのオーナーウィンドウを指定します。
        ///
        /// このウィンドウの IsVisible プロパティ が true の場合はモーダルで表示します。
        /// IsVisible プロパティ が false の場合はモードレスで表示を行います。
        /// </summary>
        public static Window DefaultOwner { get; set; }

        /// <summary>
        /// メッセージボックスを表示します。
        /// 
        /// DefaultOwner プロパティにウィンドウが設定されている場合、
        /// そのウィンドウがオーナーになります。
        /// DefaultOwner プロパティに null が設定されている場合、オーナー無しで表示が行われます。
        /// </summary>
        public static MessageBoxResult Show(string key, params object[] args)
        {
            // DefaultOwner is read at call time. A window that sets it later, or clears it when
            // closing, changes the owner of every following message box.
            if (DefaultOwner != null)
            {
                return _Show(DefaultOwner, key, args);
            }
            
            // デフォルトのオーナー無しで表示する
            return _Show(key, args);
        }

        /// <summary>
        /// メッセージボックスを表示します。
        ///
        /// このメッセージボックスは、指定されたウィンドウがオーナーになり
        /// そのウィンドウの IsVisible プロパティ が true の場合はモーダルで表示します。
        /// IsVisible プロパティ が false の場合はモードレスで表示を行います。
        /// </summary>
        public static MessageBoxResult Show(Window owner, string key, params object[] args)
        {
            // An explicit null owner throws here instead of falling back to an ownerless box,
            // unlike the overload that uses DefaultOwner.
            if (owner == null)
            {
                throw new ArgumentNullException();
            }
            return _Show(owner, key, args);
        }

        /// <summary>
        /// メッセージボックスを表示します
        /// </summary>
        /// <param name="key">表示するメッセージのキー</param>
        private static MessageBoxResult _Show(string key, params object[] args)
        {
            // メッセージを取得してきて
            string messageBoxText = MessageBoxViewModel.GetMessageBoxText(key, args);
            // The caption does not depend on the key, so all boxes share one title. The text goes
            // through string.Format, so a message with more placeholders than args throws
            // FormatException.
            string caption = MessageBoxViewModel.GetMessageBoxTitle();
            
            MessageBoxInfo info;
            // Only keys in messageBoxInfos get a custom button or icon. For example
            // "ConfirmFirmwareUpdate" gives Yes/No with Yes as the default, while an unlisted key
            // falls through to the two-argument call below.
            if (messageBoxInfos.TryGetValue(key, out info))
            {
                // Options comes from the table entry even though no entry above sets it
                // explicitly.
                return MessageBox.Show(messageBoxText, caption, info.Button, info.Icon, info.DefaultResult, info.Options);
            }
            
            // デフォルトオプションで表示する
            return MessageBox.Show(messageBoxText, caption);
        }

        /// <summary>
        /// メッセージボックスを表示します
        /// </summary>
        /// <param name="key">表示するメッセージのキー</param>
        /// <param name="args">ユーザ定義引数</param>
        private static MessageBoxResult _Show(Window owner, string key, params object[] args)
        {
            // メッセージを取得してきて
            string messageBoxText = MessageBoxViewModel.GetMessageBoxText(key, args);
            string caption = MessageBoxViewModel.GetMessageBoxTitle();
            
            MessageBoxInfo info;
            if (messageBoxInfos.TryGetValue(key, out info))
            {
                // This matches the ownerless path, except that the owner window is passed first to
                // every MessageBox.Show call.
                return MessageBox.Show(owner, messageBoxText, caption, info.Button, info.Icon, info.DefaultResult, info.Options);
            }
            
            // デフォルトオプションで表示する
            return MessageBox.Show(owner, messageBoxText, caption);
        }
    } // class MessageBoxView
} // namespace DsMonitor.View

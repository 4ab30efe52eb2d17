/*
 * Prevents a second running instance with a mutex named in the Global namespace, so launches in
 * other sessions see it too. Create first tries to open an existing mutex and reports false if it
 * exists or access is denied. Otherwise it creates one whose security grants full control to the
 * Everyone SID and keeps it in a static field for the life of the process. If another process
 * creates it between the check and the creation, createdNew comes back false and so does Create.
 */
using System;
using System.Threading;
using System.Security.AccessControl;
using System.Security.Principal;

namespace DsMonitor
{
    public static class AppMutex
    {
        //識別名
        private const string mutexName = "Global\\{D52F1587-D937-4942-BFFA-2E949ACE449B}";
        //作成したMutexオブジェクトを保存しておく
        private static Mutex mutex;

        /// <summary>
        /// 多重起動防止用のMutexを作成する。
        /// グローバルな名前付きMutexで、Everyoneに対して許可を与えている。
        /// </summary>
        /// <returns>
        /// Mutexの作成に成功した場合はTrue、
        /// 既に存在している場合はFalseを返す。
        /// </returns>
        public static bool Create()
        {
            //このプロセスが最初にMutexを作成したか
            bool createdNew = false;

            // Later calls in this process return true without touching the system object.
            if (mutex != null)
            {
                //既に作成している
                return true;
            }
            //作成済みかどうか調べる
            try
            {
                using (Mutex.OpenExisting(mutexName, MutexRights.ReadPermissions))
                {
                    //作成済みの場合は例外が発生しない
                    return false;
                }
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                //まだ作成されていない時の例外把握
            }
            catch (UnauthorizedAccessException)
            {
                //Mutexへのアクセスが拒否された時の例外把握
                return false;
            }

            //Mutexのセキュリティ設定
            MutexSecurity mutexSecurity = new MutexSecurity();

            //全ユーザに対して、すべての権限を与えるルールを作成
            MutexAccessRule rule = new MutexAccessRule(
                new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                MutexRights.FullControl, AccessControlType.Allow);

            //ルールを追加
            mutexSecurity.AddAccessRule(rule);

            //Mutexオブジェクトを作成
            mutex = new Mutex(false, mutexName, out createdNew, mutexSecurity);

            //結果を返す
            return createdNew;
        }
    }
}

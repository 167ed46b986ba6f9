/*
 * Hooks installer commit, rollback and uninstall to register or unregister
 * CaoManagedProvController through its own RegisterFunction and UnregisterFunction.
 */
using System.ComponentModel;
using System.Collections;
using System.Configuration.Install;

namespace CaoProv.SIEMENS.S7NetPlus
{
    [RunInstaller(true)]
        public class ProviderInstaller : Installer
    {
        /// <summary>
        /// インストール時の名前登録処理を独自のものに置き換える
        /// </summary>
        public override void Commit(IDictionary stateSaver)
        {
            // Registration runs at Commit, after the installation steps have succeeded.
            CaoManagedProvController.RegisterFunction(typeof(CaoManagedProvController));
        }
        /// <summary>
        /// インストールの取り消し処理を独自のものに置き換える
        /// </summary>
        public override void Rollback(IDictionary savedState)
        {
            // Rollback undoes the registration the same way Uninstall does.
            CaoManagedProvController.UnregisterFunction(typeof(CaoManagedProvController));
        }
        /// <summary>
        /// アンインストール時の名前登録抹消処理を独自のものに置き換える
        /// </summary>
        public override void Uninstall(IDictionary savedState)
        {
            CaoManagedProvController.UnregisterFunction(typeof(CaoManagedProvController));
        }
    }
}

/*
 * A top-level view model that builds one DirectorySyncTaskViewModel at construction and exposes it
 * read-only through DirectorySync for binding.
 */
namespace TELLERA.SyncManager.Core.ViewModels
{
    #region Using Directives

    using System.Windows;
    using System.ComponentModel;

    #endregion

    public class SyncViewModel : INotifyPropertyChanged
    {
        #region Private Members

        private DirectorySyncTaskViewModel _directorySyncModel;

        #endregion

        #region Observable Properties

        /// <summary>
        /// Set once in the constructor and never reassigned, so this property needs no change
        /// notification.
        /// </summary>
        public DirectorySyncTaskViewModel DirectorySync
        {
            get { return _directorySyncModel; }
        }

        #endregion

        #region Constructors

        public SyncViewModel()
        {
            _directorySyncModel = new DirectorySyncTaskViewModel();
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}

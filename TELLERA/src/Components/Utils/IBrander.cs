using System.Resources;
using System.Drawing;
using System.Security;

using TELLERA.Components.Utils;

namespace TELLERA.Components.Utils
{
    /// <summary>
    /// Configuration item for replacing text templates and images throughout the application.
    /// </summary>
    public interface IBrander
    {
        #region Public and Protected Methods

        /// <summary>
        /// Indicates whether the brander has been initialized.
        /// </summary>
        bool IsInitialized
        {
            get;
        }

        /// <summary>
        /// Init takes credentials and returns success; IsInitialized reports whether it has
        /// succeeded.
        /// </summary>
        bool Init(string login, string password);

        /// <summary>
        /// Each Get method takes a default for when no branded value exists under root and name.
        /// </summary>
        string GetBrandedText(string root, string name, string defaultValue);

        Image GetBrandedImage(string root, string name, Image defaultValue);

        T GetBrandedObject<T>(string root, string name, T defaultValue);

        #endregion
    }
}

/*
 * Looks up branded text, images and objects through a Brander loaded from a branding.dll file, and
 * falls back to the caller's default value whenever branding is unavailable. The constructor fixes
 * the assembly path, and Init must succeed before any lookup returns branded content. Init tries,
 * in order, the Brander that is already valid, then the file on disk, then a download through the
 * registration component using the login and password. IsInitialized is the gate every getter
 * checks, and each getter returns the default when that gate is false or the Brander throws.
 */
using System;
using System.Drawing;
using System.IO;
using TELLERA.Components.Registration;
using log4net;


namespace TELLERA.Components.Utils
{
    public class CommonBrander : IBrander
    {
        private const string BrandingFileName = "branding.dll";

        private readonly RegistrationComponent _registrationComponent;

        private readonly ILog _log = LogManager.GetLogger(typeof(CommonBrander));
        private Brander _brander;

        /// <summary>
        /// Argument errors are caught and logged rather than rethrown, so construction still
        /// succeeds but leaves BrandingAssemblyPath and the registration component null.
        /// </summary>
        public CommonBrander(RegistrationComponent registrationComponent, string brandingAssemblyDirectory)
        {
            try
            {
                if (registrationComponent == null)
                {
                    throw new ArgumentException("registrationComponent is null");
                }

                if (String.IsNullOrWhiteSpace(brandingAssemblyDirectory))
                {
                    throw new ArgumentException("brandingAssemblyDirectory can't be null or empty");
                }

                _registrationComponent = registrationComponent;

                // For example, directory C:\App\Brand gives C:\App\Brand\branding.dll; Init later
                // passes this path's directory back as the download target.
                BrandingAssemblyPath = Path.Combine(brandingAssemblyDirectory, BrandingFileName);
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
        }

        public string BrandingAssemblyPath { get; protected set; }

        public bool IsInitialized
        {
            // Both a Brander instance and its own validity flag are required, so an instance
            // fetched but not yet loaded counts as uninitialized.
            get { return _brander != null && _brander.IsValid; }
        }

        public bool Init(string login, string password)
        {
            try
            {
                // Once initialized, repeated calls return at once without touching the file or the
                // registration component.
                if (IsInitialized)
                {
                    return true;
                }

                // The instance is stored even when invalid, so the set_assembly calls below act on
                // this same object.
                _brander = Brander.getInstance();
                if (Brander.getInstance().IsValid)
                {
                    return true;
                }


                // When the file already exists, its load result is returned directly and no
                // download is attempted, even if the file proves invalid.
                if (File.Exists(BrandingAssemblyPath))
                {
                    _brander.set_assembly(BrandingAssemblyPath);

                    return _brander.IsValid;
                }


                // Reached only when no file exists; the credentials go straight to the
                // registration component together with the directory where the file should land.
                if (_registrationComponent.LoadBranding3(login, password, Path.GetDirectoryName(BrandingAssemblyPath)))
                {
                    // The instance is fetched again after the download so a Brander that became
                    // valid during it is picked up.
                    _brander = Brander.getInstance();
                    if (_brander.IsValid)
                    {
                        return true;
                    }
                    //Second attempt to load branding because some proxy servers can break up the file.                    
                    if (File.Exists(BrandingAssemblyPath))
                    {
                        _brander.set_assembly(BrandingAssemblyPath);

                        return _brander.IsValid;
                    }

                    return false;
                }

                return false;
            }
            catch (Exception ex)
            {
                // Any exception, including one from the download or from a null registration
                // component, becomes false after logging.
                _log.Error(ex);

                return false;
            }
        }


        /// <summary>
        /// The default is handed to the Brander as its own fallback and is also returned unchanged
        /// when uninitialized or on error.
        /// </summary>
        public string GetBrandedText(string root, string name, string defaultValue)
        {
            try
            {
                if (IsInitialized)
                {
                    return _brander.getBrandedText(root, name, defaultValue);
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }

            return defaultValue;
        }

        public Image GetBrandedImage(string root, string name, Image defaultValue)
        {
            try
            {
                if (IsInitialized)
                {
                    return _brander.getBrandedImage(root, name, defaultValue);
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }

            return defaultValue;
        }

        public T GetBrandedObject<T>(string root, string name, T defaultValue)
        {
            try
            {
                if (IsInitialized)
                {
                    return _brander.getBrandedObject(root, name, defaultValue);
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }

            return defaultValue;
        }
    }
}

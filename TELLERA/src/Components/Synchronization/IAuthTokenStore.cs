namespace TELLERA.Components.Synchronization
{
    /// <summary>
    /// Stores and checks for the authentication token,
    /// which has to be stored securely.
    /// </summary>
    public interface IAuthTokenStore
    {
        /// <summary>
        /// Callers can only store a token or test for one; no member returns the stored token.
        /// </summary>
        void StoreToken(string token);
        bool HasToken();
    }
}

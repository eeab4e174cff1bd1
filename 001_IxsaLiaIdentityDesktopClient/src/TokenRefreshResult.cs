namespace IxsaLia.Identity.DesktopClient
{
    /// <summary>
    /// The outcome of GetTokenAsync. AccessToken is set only on success and ErrorMessage only on
    /// failure.
    /// </summary>
    public class TokenRefreshResult
    {
        public bool IsSuccess { get; }
        public string AccessToken { get; }
        public string ErrorMessage { get; }

        public TokenRefreshResult(bool isSuccess, string accessToken = null, string errorMessage = null)
        {
            IsSuccess = isSuccess;
            AccessToken = accessToken;
            ErrorMessage = errorMessage;
        }
    }
}

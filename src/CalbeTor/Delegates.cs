namespace CalbeTor
{
    // Purchase results (IAPInternal, IAP).
    public delegate void BuyComplete();
    public delegate void BuyFailed();
    public delegate void RemoveAdSuccess();

    // Result of the leaderboard sign-in (Leaderboard).
    public delegate void AuthenticateCallBack(bool success);
}

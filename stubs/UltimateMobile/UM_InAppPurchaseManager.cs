// Stand-in for the in-app billing plug-in: there is no store here, so Connect always reports
// that the service did not connect.
public class UM_InAppPurchaseManager
{
    public static UM_InAppPurchaseManager Client { get; } = new UM_InAppPurchaseManager();

    public event System.Action<UM_BillingConnectionResult> OnServiceConnected;

    public void Connect()
    {
        OnServiceConnected?.Invoke(new UM_BillingConnectionResult());
    }
}

public class UM_BillingConnectionResult
{
    public bool isSuccess;
}

// Stand-in for the TGInAppPurchases plug-in (the app store's billing): no store here, so it is never ready.
public class TGInAppPurchases
{
	public static readonly TGInAppPurchases Instance = new TGInAppPurchases();

	public bool m_systemReady = false;
}

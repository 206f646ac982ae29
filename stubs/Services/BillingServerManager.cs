// Plain stand-in of the in-app billing service: it connects and answers that nothing was bought.
using UnityEngine;

public class BillingServerManager : Singleton_Normal<BillingServerManager>
{
    public void init()
    {
        Debug.Log("Billing: connected, nothing bought");
    }
}

/*
 * IAPItem holds a product's store identifier, display name and price text. InAppManager forwards
 * each call to one handler, always the Google Play one built in its constructor. It also passes on
 * OnEnable, Update and OnDisable, so the handler's billing subscriptions follow the manager's own
 * lifetime.
 */
using UnityEngine;
using System.Collections.Generic;

public class IAPItem
{
    public string Identifier;
    public string Name;
    public string Price;

    public IAPItem(string identifier, string name, string price)
    {
        Identifier = identifier;
        Name = name;
        Price = price;
    }
}

public class InAppManager : Singleton<InAppManager>
{
    private IAPHandlerGeneric handler;

    public bool ConnectionFailed
    {
        get
        {
            return handler.ConnectionFailed;
        }
    }

    protected InAppManager()
    {
        handler = new IAPHandlerAndroidGoogle();
    }

    public void Init()
    {
        handler.Init();
    }

    public void PurchaseProduct(IAPItem product)
    {
        handler.PurchaseProduct(product);
    }

    public void ResetConnectionFailed()
    {
        // Clears the flag set by a failed inventory query, so a later failure shows up again.
        handler.ConnectionFailed = false;
    }

    public List<IAPItem> GetProductList()
    {
        return handler.GetProductList();
    }

    public IAPItem GetPlayPassProduct()
    {
        return handler.GetPlayPassProduct();
    }

    void OnEnable()
    {
        handler.OnEnable();
    }

    void Update()
    {
        handler.Update();
    }

    void OnDisable()
    {
        handler.OnDisable();
    }
}

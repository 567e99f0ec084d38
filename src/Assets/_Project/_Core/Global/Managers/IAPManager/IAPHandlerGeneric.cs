/*
 * Handles platforms without in-app purchases: Init warns once, purchases only log a warning, the
 * product list is empty and there is no play pass. Subclasses override these members; the
 * lifecycle hooks are empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class IAPHandlerGeneric
{
    protected bool Initialized;
    
    public bool ConnectionFailed;

    public IAPHandlerGeneric() {}

    public virtual void Init()
    {
        if (!Initialized) {
            Debug.LogWarning("IAPs not supported on this platform.");
            Initialized = true;
        }
    }

    public virtual void PurchaseProduct(IAPItem product)
    {
        Debug.LogWarning("PurchaseProduct not possible - IAPs not supported on this platform.");
    }

    public virtual List<IAPItem> GetProductList()
    {
        return new List<IAPItem>();
    }

    public virtual IAPItem GetPlayPassProduct()
    {
        return null;
    }

    public virtual void OnEnable(){}


    public virtual void Update() {}

    public virtual void OnDisable(){}
}

/*
 * Base in-app purchase provider that stores its id, copies of the sku lists given at registration,
 * and the sku and callbacks of the latest Purchase and Restore calls. This class never acts on any
 * of these, and its product table starts empty, so GetInfo returns null until a subclass fills
 * _products.
 */
using System;
using System.Collections.Generic;

namespace Base
{

    public class IAP{

        protected int _id = 0;

        protected List<string> _skuIDs;
        protected List<int> _skuTypes;

        protected string _purchaseSkuID = null;

        protected Action<int, string> _onPurchaseCallback = null;
        protected Action<int> _onRestoreCallback = null;

        protected Dictionary<string, IAPManager.Product> _products = new Dictionary<string, IAPManager.Product>();

		public IAP(int id)
		{
            _id = id;
        }

		public virtual int Id {
			get { return _id; }
		}

        /// <summary>
        /// Each list is copied element by element, so later changes to the caller's lists do not
        /// reach the provider; a null list leaves the matching field unchanged.
        /// </summary>
        public virtual void OnRegister(List<string> skuIDs, List<int> skuTypes)
        {
            if(skuIDs!=null){
                _skuIDs = new List<string>();
                for(int i=0;i<skuIDs.Count;i++){
                    _skuIDs.Add(skuIDs[i]);
                }
            }

            if(skuTypes!=null){
                _skuTypes = new List<int>();
                for(int i=0;i<skuTypes.Count;i++){
                    _skuTypes.Add(skuTypes[i]);
                }
            }
        }

        public virtual void OnUnregister()
        {
        }

		public virtual void Update()
		{
		}

        public IAPManager.Product GetInfo(string skuID)
        {
            IAPManager.Product product = null;
            if(_products.ContainsKey(skuID)){
                product = _products[skuID];
            }
            return product;
        }

        public virtual void Purchase(string skuID, Action<int, string> callback)
        {
            // Only the most recent request is kept: a second Purchase overwrites the sku and
            // callback of the first.
            _purchaseSkuID = skuID;
            _onPurchaseCallback = callback;
        }

        public virtual void Restore(Action<int> callback)
        {       
            _onRestoreCallback = callback;
        }
    }

}

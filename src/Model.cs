/*
 * Registry of Data objects by id, with a lock around both writes and reads; RegisterData and
 * UnregisterData call the object's OnRegister and OnUnregister outside the lock.
 */
using System.Collections;
using System.Collections.Generic;

namespace Base
{
    public class Model
    {
        protected IDictionary<int, Data> _dataMap = new Dictionary<int, Data>();
        protected readonly object _syncRoot = new object();

        public void RegisterData(Data data)
        {
            lock (_syncRoot)
            {
                // A duplicate id is reported through Framework.ErrorLogger and ignored, so the
                // existing data stays registered.
                if (_dataMap.ContainsKey(data.Id)) {
                    Framework.ErrorLogger(
                        "[Model] There is already has the data : " + data.Id
                        );
                    return;
                }

                _dataMap[data.Id] = data;
            }
            // Runs after the insert, so GetData already finds this object during OnRegister.
            data.OnRegister();
        }

        public void UnregisterData(int dataID)
        {
            Data data = null;
            lock (_syncRoot)
            {
                if (_dataMap.ContainsKey(dataID))
                {
                    data = _dataMap[dataID];
                    _dataMap.Remove(dataID);
                }
            }

            if (data != null)
            {
                data.OnUnregister();
            }
        }

        public Data GetData(int dataID)
        {
            lock (_syncRoot)
            {
                // Unknown ids return null rather than throwing.
                if (!_dataMap.ContainsKey(dataID))
                {
                    return null;
                }
                return _dataMap[dataID];
            }
        }
    }
}

/*
 * Result objects handed to load callbacks. Each carries a ResponseCode, where 0 means success. It
 * also carries AsyncState, the object the caller passed when queuing the load, which comes back
 * unchanged so one callback can serve many requests.
 */
using UnityEngine;

namespace Base
{
    /// <summary>
    /// 异步结果
    /// </summary>
    public class AsyncResult
    {
        public int ResponseCode { get; set; }       //响应码，成功与失败，成功为0，其他皆为失败
        public object AsyncState { get; set; }
    }

    /// <summary>
    /// 异步加载用于创建AssetBundle的字节流
    /// </summary>
    public class LoadWWWResult : IAsyncResult
    {
        public int ResponseCode { get; set; }       //响应码，成功与失败，成功为0，其他皆为失败
        /// <summary>
        /// Set only on a successful download, and disposed after the callback returns.
        /// </summary>
        public WWW Www { get; set; }                //字节流
        public string Id { get; set; }              //Id
        public object AsyncState { get; set; }
    }

    /// <summary>
    /// 异步加载AssetBundle中的对象
    /// </summary>
    public class LoadObjectResult : IAsyncResult
    {
        public int ResponseCode { get; set; }       //响应码，成功与失败，成功为0，其他皆为失败
        /// <summary>
        /// Null when the load failed or the asset was not found.
        /// </summary>
        public Object Obj { get; set; }		        //AssetBundle中的对象
        public string Id { get; set; }				//ID
        public object AsyncState { get; set; }
    }

    /// <summary>
    /// 异步加载AssetBundle中的场景
    /// </summary>
    public class LoadSceneResult : IAsyncResult
    {
        public int ResponseCode { get; set; }       //响应码，成功与失败，成功为0，其他皆为失败
        public string Id { get; set; }				//ID
        /// <summary>
        /// Taken from the asset-name part of the requested path.
        /// </summary>
        public string SceneName { get; set; }		//Scene场景名
        public object AsyncState { get; set; }
    }
}

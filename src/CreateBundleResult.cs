/*
 * Carries a finished in-memory bundle load to its callback: the bundle, the caller's id and the
 * state object given at creation.
 */
using UnityEngine;

using Base;

namespace Base
{
    /// <summary>
    /// 创建AssetBundle的结果
    /// </summary>
    internal class CreateBundleResult : IAsyncResult
    {
        public int ResponseCode { get; set; }       //响应码，成功与失败，成功为0，其他皆为失败
        public AssetBundle Bundle { get; set; }		//加载成功来的ab资源对象
        public string Id { get; set; }				//资源ID
        public object AsyncState { get; set; }
    }
}

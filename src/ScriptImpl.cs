/*
 * Loads a data config file, decrypts it, reads it as CSV and queues one load per listed script or
 * data file. Each loaded file is decrypted and cached as raw bytes under the load result's Id,
 * where ReadScriptFile finds it. All loads run as tasks on Core.TaskMgr, and the completion
 * callback is queued as a task after them. The script-running methods here are empty or return
 * defaults.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Base{
    public class ScriptImpl 
	{
        private Dictionary<string, byte[]> _luaScripts = new Dictionary<string, byte[]>();

        public virtual void Init(Action onCompleted)
        {
			string path = (Utility.AppDataUrl + Utility.DataCfgFileName).Trim();
			var task=new LoadWWWTask(Utility.DataCfgFileName, path, (lwr) =>
			{
				var self = lwr.AsyncState as ScriptImpl;
				// The downloaded bytes are cloned so Decrypt gets its own array rather than the
				// request's buffer.
				var bytesClone = (byte[]) lwr.Www.bytes.Clone();
				var bs = Utility.Decrypt(bytesClone);
				var content = System.Text.Encoding.UTF8.GetString(bs);
                self.PreLoadScript(content);
				
				// Queued after every load PreLoadScript just added, so the task manager, which
				// runs one task at a time in queue order, starts it only after each of those
				// reports done.
				var callbackTask = new CallbackTask((ar)=>{
					onCompleted();
				}, this);
				Core.TaskMgr.AddTask(callbackTask);
			}, this);
			Core.TaskMgr.AddTask(task);
        }

        public void PreLoadScript(string dataCfgContent)
        {
            var lines = CSVHelper.ReadCSVString(dataCfgContent);
            for (int i = 0; i < lines.Count; i++)
            {
                var line = lines[i];
                // Only the first column of each row is used, and this suffix test is
                // case-sensitive; for example "script/ui/main.lua" is loaded from AppDataScriptUrl
                // + "ui/main.lua".
                var scriptName = line[0].Trim();
				if (scriptName.EndsWith(".lua")
				|| scriptName.EndsWith(".csv")
				|| scriptName.EndsWith(".json")
				|| scriptName.EndsWith(".xml")
				    ) {
			        scriptName = scriptName.Replace("script/","");
                    var path = (Utility.AppDataScriptUrl + scriptName).Trim();
			        var task=new LoadWWWTask(scriptName, path, (lwr) =>
			        {
				        var self = lwr.AsyncState as ScriptImpl;
                        if(lwr.Www != null)
                        {
				            var bytesClone = (byte[]) lwr.Www.bytes.Clone();
				            var bs = Utility.Decrypt(bytesClone);
                            self.OnLoaded(lwr.Id,bs);
                        }
			        }, this);
			        Core.TaskMgr.AddTask(task);
                }
            }
        }

        public void OnLoaded(string scriptName, byte[] content)
        {
            _luaScripts[scriptName] = content;
        }

		public virtual void DoFile(string fileName)
		{
		}

		public virtual T GetFunction<T>(string functionName) 
        {
		    return default(T);
		}

		public virtual void CallFunction(string functionName, params object[] args) 
        {
		}

		public virtual void CallTableFunction(string tableName, string functionName, params object[] args) 
        {
		}

		public virtual object GetProperty(string tableName, string propertyName)
		{
            return null;
        }

		public virtual void SetProperty(string tableName, string propertyName, object value)
		{
        }

        public byte[] ReadScriptFile(string scriptName)
        {
            byte[] bytes = null;
			if (string.IsNullOrEmpty(scriptName)) {
				return bytes;
			}

			var fileName = scriptName.Trim();
			var suffix = fileName.ToLower();
			// A name without a recognised suffix is looked up with ".lua" added, so "main" becomes
			// "main.lua"; the test uses a lower-case copy, but the lookup uses the original case.
			if (!suffix.EndsWith(".lua")
				&& !suffix.EndsWith(".csv")
				&& !suffix.EndsWith(".json")
				&& !suffix.EndsWith(".xml")
			) {
				fileName = fileName + ".lua";
			}

			if(_luaScripts.ContainsKey(fileName))
			{
				bytes = _luaScripts[fileName];
			}

            return bytes;
        }
	}
}

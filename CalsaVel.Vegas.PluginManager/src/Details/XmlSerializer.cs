/*
 * Writes and reads one object as XML at a file path, and catches and discards every exception.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace CalsaVel.Vegas.PluginManager.Details {
	internal class XmlSerializer<T> where T : new()
	{
		public static void Save(string path, T data) 
		{
			try 
			{
				// The parent folder is created first so that a first save into a new folder
				// succeeds.
				var diretoryPath = new FileInfo(path).Directory.FullName;
				if (!Directory.Exists(diretoryPath))
				{
					Directory.CreateDirectory(diretoryPath);
				}

				var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
				using(var writer = new StreamWriter(path)) 
				{
					xmlSerializer.Serialize(writer, data);	
				}
			}
			catch(Exception){}
		}

		public static void Load(string path, Action<T> onSuccess)
		{
			try 
			{
				var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
				using(var reader = new StreamReader(path))
				{
					var result = (T)xmlSerializer.Deserialize(reader);
					// onSuccess runs only after a complete deserialize. On any failure it is not
					// called, and the caller keeps its default.
					onSuccess.Invoke(result);
				}
			}
			catch(Exception){}
		}
	}
}

/*
 * Converts any [Serializable] object graph to a byte array with BinaryFormatter and back. On any
 * exception, such as a non-serializable type or null or corrupt bytes, the error is logged and
 * null is returned, so callers must check for null.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace Storage
{
	public static class BinaryStorage
	{
		static public byte[] ToBytes(System.Object _Object)
		{
			try
			{
				MemoryStream loFolderStream = new MemoryStream();
				BinaryFormatter loBinFormatter = new BinaryFormatter();
				loBinFormatter.Serialize(loFolderStream, _Object);
				return loFolderStream.ToArray();
			}
			catch(Exception e)
			{
				Debug.LogError("Exception caught in process: " + e.ToString());
			}
			
			return null;
		}
		
		static public System.Object FromBytes(byte[] bytes)
		{
			try
			{
				MemoryStream loFolderStream = new MemoryStream(bytes);
				BinaryFormatter loBinFormatter = new BinaryFormatter();
				return loBinFormatter.Deserialize(loFolderStream);
			}
			catch(Exception e)
			{
				Debug.LogError("Exception caught in process: " + e.ToString());
			}
			
			return null;
		}
	}
}

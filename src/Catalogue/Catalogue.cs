/*
 * Stores the goods list in persistent data in two forms. The encrypted binary form is read by load
 * and written by save. The plain XML form goes through import_xml and export_xml. Both forms use
 * the same serializable Catalogue and Good fields.
 */
using System;
using System.IO;
using Storage;
using Catalogue;
using System.Xml.Serialization;

namespace Catalogue {
	[System.Serializable]
	public class Catalogue {
		
		private static string password = "YOUR_CATALOG_KEY";
		public string version;
		public Good[] goods;
		
		//Read-only file name
		public static string Filename {
			get { return UnityEngine.Application.persistentDataPath + "/catalog.db"; }
		}
		
		//Load the catalogue from 'Filename'
		public static Catalogue load () 
		{
			byte[] bytes = null;
			// Any failure falls to the catch and yields null, so callers must handle null: a
			// missing file, a failed decryption, unreadable bytes or a root that is not a
			// Catalogue.
			try {
				bytes = Crypto.Decrypt (File.ReadAllBytes (Catalogue.Filename), password);
				return (Catalogue)BinaryStorage.FromBytes (bytes);
			} 
			catch 
			{
				return null; //null if errors
			}
		}
		
		//Save the catalogue to 'Filename'
		public void save()
		{
			// This is the inverse of load: serialize, encrypt with the same key, then overwrite
			// the file; errors are not caught here.
			File.WriteAllBytes(Filename, Crypto.Encrypt(BinaryStorage.ToBytes(this), password));
		}
		
		public static Catalogue import_xml()
		{
			Catalogue catalogue = null;
			var serializer = new XmlSerializer (typeof(Catalogue));
			// The XML file sits beside catalog.db and is not encrypted.
			using (var stream = new StreamReader (UnityEngine.Application.persistentDataPath + "/catalog.xml")) 
			{
				catalogue = serializer.Deserialize (stream) as Catalogue;
			}
			return catalogue;
		}
		
		public void export_xml()
		{
			var serializer = new XmlSerializer (typeof(Catalogue));
			using (var stream = new StreamWriter (UnityEngine.Application.persistentDataPath + "/catalog.xml")) 
			{
				serializer.Serialize (stream, this);
			}
		}
		
	} //end of CATALOGUE CLASS********************************************
	
	[System.Serializable]
	public class Good
	{
		public string name;
		public string description;
		public string productcode;
		public Category category;
		public int price;
		public bool currencyPapaya;
		public bool consommable;
		public bool onlyOnce;
		public string markerName;
		public string image_name;
		public int min_app_version;
		public int max_app_version;
		public string[] requiredProducts;
	}
}

/*
 * Holds one file name, written as an XML attribute, which CopyFrom takes from another ZipInnerFile
 * after calling the base CopyFrom.
 */
using System;
using System.Xml.Serialization;
using SyteVia.Common.Serialization;
using SyteVia.Common.Types;

namespace SyteVia.Common
{
    [Serializable]
	public class ZipInnerFile : SerializationBase
	{		
		private string _fileName;
		[XmlAttribute("FileName")]
		public string FileName
		{
			get
			{
					return _fileName;
			}
			set
			{
					_fileName = value;
			}
		}
		
		public ZipInnerFile()
		{
		}
		public ZipInnerFile(string fileName)
        {
            FileName = fileName;
        }

	    public override void CopyFrom(ICloneable o, CloneParameters parameters)
		{
			base.CopyFrom(o, parameters);
			// A source of another type still goes through the base copy, but FileName keeps its
			// current value.
			if (!(o is ZipInnerFile)) return;

			ZipInnerFile _oZipInnerFile = (ZipInnerFile)o;
			FileName = _oZipInnerFile.FileName;
		}		
	}
}

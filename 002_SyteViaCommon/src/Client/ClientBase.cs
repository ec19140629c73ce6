/*
 * Keeps a distributor name and a product name and derives two application data folders from them,
 * one common and one per user. The folder paths come from ClientUtility, and the folder is created
 * if it is missing. Each path is cached in a field and recomputed on the next read after either
 * name changes. The names are saved and loaded as XML elements through the serialization helper
 * overrides. CreateInstance builds a subclass through reflection, and CopyFrom copies the names
 * together with the cached paths.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using SyteVia.Common.Serialization;

namespace SyteVia.Common.Client {
    public abstract class ClientBase : SerializationBase {

	string distributorName;
	string productName;
	string commonAppDataPath;
	string userAppDataPath;

	/// <summary>
	/// Binds non-public constructors as well as public ones, so a subclass may hide its
	/// (distributorName, productName) constructor. Activator throws if no such constructor exists.
	/// </summary>
	public static T CreateInstance<T>(string distributorName,
		string productName) where T : ClientBase {
	    return Activator.CreateInstance(typeof(T),
		    BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public, null, new object[]{
		    distributorName, productName}, null) as T;
	}

	public static string GetCommonAppDataPath(string
		distributorName,
		string productName) {

	    string path = ClientUtility.GetCommonAppDataPath(
		    distributorName, productName);

	    // Creates the folder only when a non-empty path came back and it does not exist yet. A
	    // null or empty path is returned unchanged.
	    if (!string.IsNullOrEmpty(path) &&
		    !Directory.Exists(path)) {
		IOUtility.
			CreateFolder(path, false);
	    }

	    return path;
	}

	public static string GetCommonAppDataPath(string
		distributorName, string productName, string fileName) {
	    string folder = GetCommonAppDataPath(
		    distributorName, productName);

	    // When either the folder or fileName is empty, the folder itself is returned rather than a
	    // file path.
	    if (!string.IsNullOrEmpty(folder) &&
		    !string.IsNullOrEmpty(fileName)) {
		return Path.Combine(folder, fileName);
	    }

	    return folder;
	}

	public static string GetUserAppDataPath(
		string distributorName,
		string productName) {
	    string path = ClientUtility.GetUserAppDataPath(
		    distributorName,
		    productName);

	    if (!string.IsNullOrEmpty(path) &&
		    !Directory.Exists(path)) {
		IOUtility.CreateFolder(path, false);
	    }

	    return path;
	}

	public static string GetUserAppDataPath(
		string distributorName,
		string productName,
		string fileName) {
	    string folder = GetUserAppDataPath(
		    distributorName, productName);

	    if (!string.IsNullOrEmpty(folder) &&
		    !string.IsNullOrEmpty(fileName)) {
		return Path.Combine(folder,
		       fileName);
	    }

	    return folder;
	}

	public ClientBase(string distributorName, string productName) {
	    this.distributorName = distributorName;
	    this.productName = productName;
	}

	public ClientBase(ICloneable copy)
		: base(copy) {
	}

	protected ClientBase() {
	}

	[XmlIgnore]
	public virtual string DistributorName {
	    get {
		return distributorName;
	    }
	    // Clearing both cached paths makes the next CommonAppDataPath or UserAppDataPath read
	    // recompute them from the new names.
	    set {
		distributorName = value;
		commonAppDataPath = string.Empty;
		userAppDataPath = string.Empty;
	    }
	}

	[XmlIgnore]
	public virtual string ProductName {
	    get {
		return productName;
	    }
	    set {
		productName = value;
		commonAppDataPath = string.Empty;
		userAppDataPath = string.Empty;
	    }
	}

	[XmlIgnore]
	public string CommonAppDataPath {
	    // An empty cache means the path is not computed yet, so a resolver that returns empty is
	    // asked again on every read.
	    get {
		if (string.IsNullOrEmpty(commonAppDataPath)) {
		    commonAppDataPath = GetCommonAppDataPath(
			    DistributorName,
			    ProductName);
		}

		return commonAppDataPath;
	    }
	}

	[XmlIgnore]
	public string UserAppDataPath {
	    get {
		if (string.IsNullOrEmpty(userAppDataPath)) {
		    userAppDataPath =
			    GetUserAppDataPath(DistributorName,
				    ProductName);
		}

		return userAppDataPath;
	    }
	}

	/// <summary>
	/// Sources that are not ClientBase leave this object unchanged. The cached paths are copied
	/// too, so no recomputation is needed.
	/// </summary>
	public override void CopyFrom(ICloneable o, Types.CloneParameters parameters) {
	    if (o is ClientBase) {
		var clientBase = (ClientBase)o;
		distributorName = clientBase.distributorName;
		productName = clientBase.productName;
		commonAppDataPath = clientBase.commonAppDataPath;
		userAppDataPath = clientBase.userAppDataPath;
	    }
	}

	/// <summary>
	/// Assigns the fields directly, not through the setters, so the cached paths are left as they
	/// are.
	/// </summary>
	protected override void ReadXmlItem(
		       XmlReaderHelper helper) {
	    string localName;

	    switch ((localName = helper.LocalName)) {
		case "distributorName":
		    distributorName =
			    helper.ReadElementAsString();
		    break;
		case "productName":
		    productName =
			    helper.ReadElementAsString();
		    break;
		default:
		    base.ReadXmlItem(helper);
		    break;
	    }
	}

	/// <summary>
	/// Base elements go first. The names are read through the virtual getters, so a subclass
	/// override decides the stored value.
	/// </summary>
	protected override void WriteXmlElements(
	       XmlWriterHelper helper) {
	    base.WriteXmlElements(helper);

	    helper.WriteElement("distributorName",
		    DistributorName);
	    helper.WriteElement("productName",
		    ProductName);
	}
    }
}

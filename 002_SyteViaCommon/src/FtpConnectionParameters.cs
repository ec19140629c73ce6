/*
 * Holds four strings (server, user name, password and server path) as plain settable properties.
 * Every constructor except the empty one passes through the four-argument constructor, which
 * assigns them through the property setters.
 */
namespace SyteVia.Common
{
    public class FtpConnectionParameters
    {
        #region Private Fields

        private string _server;
        private string _userName;
        private string _password;
        private string _serverPath;

        #endregion

        #region Constructors

        public FtpConnectionParameters() { }

        /// <summary>
        /// Reads the four properties of clone, so a null clone throws NullReferenceException.
        /// Afterwards the two objects can be changed independently.
        /// </summary>
        public FtpConnectionParameters(FtpConnectionParameters clone)
            : this(clone.Server, clone.UserName, clone.Password, clone.ServerPath) { }

        /// <summary>
        /// Sets ServerPath to an empty string, whereas the parameterless constructor leaves all
        /// four values null.
        /// </summary>
        public FtpConnectionParameters(string server, string userName, string password)
            : this(server, userName, password, "") { }

        public FtpConnectionParameters(string server, string userName, string password, string serverPath)
        {
            Server = server;
            UserName = userName;
            Password = password;
            ServerPath = serverPath;
        }

        #endregion

        #region Public Properties

        public string Server
        {
            get { return _server; }
            set { _server = value; }
        }

        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        public string ServerPath
        {
            get { return _serverPath; }
            set { _serverPath = value; }
        }

        #endregion
    }
}

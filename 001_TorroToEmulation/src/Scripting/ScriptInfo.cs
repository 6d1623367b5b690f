namespace TorroTo.Emulation.Scripting {
	/*
     * Filepath
     * ID of Session to be used when running file
     * Hostname of host system
     * Options for Port
     * Options for Termtype
     * Options for LUName
     */
     
	internal struct ScriptInfo {

		string filepath;
		/// <summary>
		/// Session letter that the script should use.
		/// </summary>
		char id;
        string termtype;
        string luname;
        /// <summary>
        /// Port number. It is not range-checked here.
        /// </summary>
        int port;
        string hostname;

		public ScriptInfo(string _filepath, string _hostname, char _id, int _port, string _termtype, string _luname) {
			filepath	= _filepath;
			luname		= _luname;
			hostname	= _hostname;
			termtype	= _termtype;
			port		= _port;
			id			= _id;
		} // ScriptInfo()

		internal string Filepath {
			get { return filepath; }
			set { filepath = value; }
		} // Filepath

		internal string Hostname {
			get { return hostname; }
			set { hostname = value; }
		} // Hostname

		internal char Id {
			get { return id; }
			set { id = value; }
		} // Id

		internal string Termtype {
			get { return termtype; }
			set { termtype = value; }
		} // Termtype

		internal string Luname {
			get { return luname; }
			set { luname = value; }
		} // Luname

		internal int Port {
			get { return port; }
			set { port = value; }
		} // Port

	} // struct ScriptInfo

} // namespace TorroTo.Emulation.Scripting

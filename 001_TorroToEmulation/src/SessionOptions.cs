/*
 * Keeps a set of session settings as literal option tokens, fills them from a space-separated
 * option string, and writes them back out as one string. The constructor gives every field a
 * default token. Set changes only the fields whose group a token matches, comparing names
 * case-insensitively against the optionNames table through the index constants. Get reads fields
 * in a fixed order. Set and Get share nothing but these string fields, so Get returns the defaults
 * until Set matches something, and after that it shows the last accepted token for each group.
 */
using System;
using System.Text;

namespace TorroTo.Emulation
{
    class SessionOptions
    {
        /// <summary>
        /// Set matches whole tokens against these option names. Each entry's position must equal
        /// the value of the constant with the same name below, because Set looks names up only
        /// through those constants.
        /// </summary>
        static readonly string[] optionNames = new string[] 
	    { "STRLEN", "STREOT", "SRCHALL", "SRCHFROM", "SRCHFRWD", 
	    "SRCHBKWD", "NOATTRB", "ATTRB", "FPAUSE", "IPAUSE", 
	    "NOQUIET", "QUIET", "AUTORESET", "NORESET", "TWAIT", 
	    "LWAIT", "NWAIT", "TROFF", "TRON", "NOEAB", 
	    "EAB", "XLATE", "NOXLATE", "CONLOG", "CONPHYS", 
	    "OLDOIA", "NEWOIA", "NOCFGSIZE", "CFGSIZE", "DISPLAY", 
	    "NODISPLAY", "WRITE_SUPER", "WRITE_WRITE", "WRITE_READ", "WRITE_NONE",
	    "SUPER_WRITE", "READ_WRITE", "RETRY", "NORETRY", "NOKEY"  };

        /// <summary>
        /// These are indexes into optionNames, declared as short and cast to int at each lookup.
        /// Reordering the array without renumbering them would make Set compare against the wrong
        /// names.
        /// </summary>
        const short STRLEN = 0;
        const short STREOT = 1;
        const short SRCHALL = 2;
        const short SRCHFROM = 3;
        const short SRCHFRWD = 4;
        const short SRCHBKWD = 5;
        const short NOATTRB = 6;
        const short ATTRB = 7;
        const short FPAUSE = 8;
        const short IPAUSE = 9;
        const short NOQUIET = 10;
        const short QUIET = 11;
        const short AUTORESET = 12;
        const short NORESET = 13;
        const short TWAIT = 14;
        const short LWAIT = 15;
        const short NWAIT = 16;
        const short TROFF = 17;
        const short TRON = 18;
        const short NOEAB = 19;
        const short EAB = 20;
        const short XLATE = 21;
        const short NOXLATE = 22;
        const short CONLOG = 23;
        const short CONPHYS = 24;
        const short OLDOIA = 25;
        const short NEWOIA = 26;
        const short NOCFGSIZE = 27;
        const short CFGSIZE = 28;
        const short DISPLAY = 29;
        const short NODISPLAY = 30;
        const short WRITE_SUPER = 31;
        const short WRITE_WRITE = 32;
        const short WRITE_READ = 33;
        const short WRITE_NONE = 34;
        const short SUPER_WRITE = 35;
        const short READ_WRITE = 36;
        const short RETRY = 37;
        const short NORETRY = 38;
        const short NOKEY = 39;

        /// <summary>
        /// Each field stores the accepted token exactly as the caller wrote it, case included,
        /// rather than a parsed value. For example, a token "srchbkwd" is kept in lower case and
        /// Get later emits it that way.
        /// </summary>
        private string stringLengthOption;
        private string eotOption;
        private string searchDirection;
        private string searchQuantity;
        private string translateAttribs;
        private string pauseType;
        private string transferMessages;
        private string transferTimeout;
        private string escapeChar;
        private string resetOption;

        private string waitOption;
        private string tracingOption;
        private string extendedAttributesOption;
        private string translateExentedAttributes;
        private string foregroundOption;
        private string oiaFormatOption;
        private string presentationSpaceSizeOption;
        private string displayHiddenOption;

        private string shareOption;
        private string retryOption;
        private string shareKey;

        /// <summary>
        /// Gives every field a default token, so Get yields a complete string even if Set is never
        /// called or matches nothing.
        /// </summary>
        internal SessionOptions()
        {
            stringLengthOption = "STRLEN";
            eotOption = "EOT=0";
            searchDirection = "SRCHFRWD";
            searchQuantity = "SRCHALL";
            translateAttribs = "NOATTRB";
            pauseType = "FPAUSE";
            transferMessages = "NOQUIET";
            transferTimeout = "TIMEOUT=0";
            escapeChar = "ESC=@";
            resetOption = "AUTORESET";
            waitOption = "TWAIT";
            tracingOption = "TROFF";
            extendedAttributesOption = "NOEAB";
            translateExentedAttributes = "NOXLATE";
            foregroundOption = "CONLOG";
            oiaFormatOption = "NEWOIA";
            presentationSpaceSizeOption = "CFGSIZE";
            displayHiddenOption = "DISPLAY";
            shareOption = "WRITE_SUPER";
            retryOption = "RETRY";
            shareKey = "NOKEY";
        }

        /// <summary>
        /// Tests each token against the groups in the order of the else-if chain; the first group
        /// that matches takes the token, and unrecognised tokens are ignored. Within one group a
        /// later token overwrites an earlier one. Example: "srchbkwd  TIMEOUT=30 foo SRCHFRWD"
        /// leaves searchDirection as "SRCHFRWD" and transferTimeout as "TIMEOUT=30", and drops
        /// "foo".
        /// </summary>
        internal void Set(string _options)
        {
            // Any exception, such as the one from calling Split on a null string, is caught and
            // discarded. Fields already assigned from earlier tokens keep their new values.
            try
            {
                // RemoveEmptyEntries makes a run of spaces act as a single separator. Only the
                // space character splits, so a tab stays inside a token.
                string[] strArray = _options.Split(new char[] { ' ' },
                    StringSplitOptions.RemoveEmptyEntries);
                foreach (string op in strArray)
                {
                    if (String.Compare(op, optionNames[(int)STRLEN], true) == 0 ||
                        String.Compare(op, optionNames[(int)STREOT], true) == 0)
                    {
                        // STREOT is stored in the same field as STRLEN, not in eotOption. Only
                        // tokens starting with EOT= reach eotOption.
                        stringLengthOption = op;
                    }
                    else if (String.Compare(op, optionNames[(int)SRCHFRWD], true) == 0 ||
                        String.Compare(op, optionNames[(int)SRCHBKWD], true) == 0)
                    {
                        searchDirection = op;
                    }
                    else if (String.Compare(op, optionNames[(int)SRCHFROM], true) == 0 ||
                        String.Compare(op, optionNames[(int)SRCHALL], true) == 0)
                    {
                        searchQuantity = op;
                    }
                    else if (String.Compare(op, optionNames[(int)ATTRB], true) == 0 ||
                        String.Compare(op, optionNames[(int)NOATTRB], true) == 0)
                    {
                        translateAttribs = op;
                    }
                    else if (String.Compare(op, optionNames[(int)IPAUSE], true) == 0 ||
                        String.Compare(op, optionNames[(int)FPAUSE], true) == 0)
                    {
                        pauseType = op;
                    }
                    else if (String.Compare(op, optionNames[(int)NOQUIET], true) == 0 ||
                        String.Compare(op, optionNames[(int)QUIET], true) == 0)
                    {
                        transferMessages = op;
                    }
                    else if (String.Compare(op, optionNames[(int)NORESET], true) == 0 ||
                        String.Compare(op, optionNames[(int)AUTORESET], true) == 0)
                    {
                        resetOption = op;
                    }
                    else if (String.Compare(op, optionNames[(int)NWAIT], true) == 0 ||
                        String.Compare(op, optionNames[(int)LWAIT], true) == 0 ||
                        String.Compare(op, optionNames[(int)TWAIT], true) == 0)
                    {
                        // The three wait tokens share this one field, so whichever appears last in
                        // the string wins.
                        waitOption = op;
                    }
                    else if (String.Compare(op, optionNames[(int)TRON], true) == 0 ||
                        String.Compare(op, optionNames[(int)TROFF], true) == 0)
                    {
                        tracingOption = op;
                    }
                    else if (String.Compare(op, optionNames[(int)EAB], true) == 0 ||
                        String.Compare(op, optionNames[(int)NOEAB], true) == 0)
                    {
                        extendedAttributesOption = op;
                    }
                    else if (String.Compare(op, optionNames[(int)NOXLATE], true) == 0 ||
                        String.Compare(op, optionNames[(int)XLATE], true) == 0)
                    {
                        translateExentedAttributes = op;
                    }
                    else if (String.Compare(op, optionNames[(int)CONLOG], true) == 0 ||
                        String.Compare(op, optionNames[(int)CONPHYS], true) == 0)
                    {
                        foregroundOption = op;
                    }
                    else if (String.Compare(op, optionNames[(int)OLDOIA], true) == 0 ||
                        String.Compare(op, optionNames[(int)NEWOIA], true) == 0)
                    {
                        oiaFormatOption = op;
                    }
                    else if (String.Compare(op, optionNames[(int)NOCFGSIZE], true) == 0 ||
                        String.Compare(op, optionNames[(int)CFGSIZE], true) == 0)
                    {
                        presentationSpaceSizeOption = op;
                    }
                    else if (String.Compare(op, optionNames[(int)DISPLAY], true) == 0 ||
                        String.Compare(op, optionNames[(int)NODISPLAY], true) == 0)
                    {
                        displayHiddenOption = op;
                    }
                    else if (String.Compare(op, optionNames[(int)READ_WRITE], true) == 0 ||
                        String.Compare(op, optionNames[(int)WRITE_NONE], true) == 0 ||
                        String.Compare(op, optionNames[(int)SUPER_WRITE], true) == 0 ||
                        String.Compare(op, optionNames[(int)WRITE_READ], true) == 0 ||
                        String.Compare(op, optionNames[(int)WRITE_SUPER], true) == 0 ||
                        String.Compare(op, optionNames[(int)WRITE_WRITE], true) == 0)
                    {
                        // Any of the six share tokens replaces shareOption. Get emits the stored
                        // token unchanged.
                        shareOption = op;
                    }
                    else if (String.Compare(op, optionNames[(int)NORETRY], true) == 0 ||
                        String.Compare(op, optionNames[(int)RETRY], true) == 0)
                    {
                        retryOption = op;
                    }
                    else if (op.ToUpper().StartsWith("TIMEOUT="))
                    {
                        // The prefix tests upper-case the token before comparing, so "timeout=5"
                        // also matches. The whole token, value included, is stored without
                        // checking what follows the equals sign. Prefix tests run only after every
                        // exact-name group has failed.
                        transferTimeout = op;
                    }
                    else if (op.ToUpper().StartsWith("EOT="))
                    {
                        // A token such as "EOT=9" lands here. A bare "STREOT" was already taken by
                        // the string-length group above.
                        eotOption = op;
                    }
                    else if (op.ToUpper().StartsWith("ESC="))
                    {
                        // The escape token is kept whole, for example "ESC=#", and replaces the
                        // "ESC=@" default.
                        escapeChar = op;
                    }
                    else if (String.Compare(op, optionNames[(int)NOKEY], true) == 0)
                    {
                        // NOKEY and any token starting with KEY$ both set shareKey, so the one
                        // that comes last in the string wins.
                        shareKey = op;
                    }
                    else if (op.ToUpper().StartsWith("KEY$"))
                    {
                        shareKey = op;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Joins fields in a fixed order, each followed by one space, with shareKey last and no
        /// trailing space. With the defaults the result begins "STRLEN EOT=0 SRCHFRWD SRCHALL" and
        /// ends "WRITE_SUPER NOKEY".
        /// </summary>
        internal string Get()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0} ", stringLengthOption);
            sb.AppendFormat("{0} ", eotOption);
            sb.AppendFormat("{0} ", searchDirection);
            sb.AppendFormat("{0} ", searchQuantity);
            sb.AppendFormat("{0} ", translateAttribs);
            sb.AppendFormat("{0} ", pauseType);
            sb.AppendFormat("{0} ", transferMessages);
            sb.AppendFormat("{0} ", transferTimeout);
            sb.AppendFormat("{0} ", escapeChar);
            sb.AppendFormat("{0} ", resetOption);
            sb.AppendFormat("{0} ", waitOption);
            sb.AppendFormat("{0} ", tracingOption);
            sb.AppendFormat("{0} ", extendedAttributesOption);
            sb.AppendFormat("{0} ", translateExentedAttributes);
            sb.AppendFormat("{0} ", foregroundOption);
            sb.AppendFormat("{0} ", oiaFormatOption);
            sb.AppendFormat("{0} ", presentationSpaceSizeOption);
            sb.AppendFormat("{0} ", displayHiddenOption);
            sb.AppendFormat("{0} ", shareOption);
            // This is the only append without a trailing space, so the returned string ends
            // exactly at the key token.
            sb.AppendFormat("{0}", shareKey);
            return sb.ToString();
        }
    }
}

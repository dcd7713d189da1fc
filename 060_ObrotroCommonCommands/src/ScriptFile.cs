using System;
using System.IO;
using System.Globalization;
using System.Collections.Specialized;
using System.Text;

namespace Obrotro.Common.Commands
{
    /// <summary>
    /// Reads the attribute comments of a diagnostic trace script. It holds a display name, a
    /// description and numbered error messages per language, and falls back to the script's default
    /// language.
    /// </summary>
    internal class ScriptFile
    {
        // Language info 
        private ScriptLanguage m_currentLanguage;
        /// <summary>
        /// The default language has no "unset" value of its own, so this flag records whether the
        /// script actually declared one.
        /// </summary>
        private bool          m_bDefaultScriptLanguageSet;
        private ScriptLanguage m_defaultScriptLanguage;

        // File info
        private FileInfo       m_file;
        private ListDictionary m_displayName; 
        private ListDictionary m_description; 

        // Script file Attributes
        private string m_version;

        // Error messages
        private HybridDictionary m_errorMessage_de;
        private HybridDictionary m_errorMessage_en;
        private HybridDictionary m_errorMessage_es;
        private HybridDictionary m_errorMessage_fr;
        private HybridDictionary m_errorMessage_ja;

        //
        // Construct a ScriptFile from a fileinfo object
        //
        public ScriptFile(FileInfo file, ScriptLanguage loc)
        {
            m_currentLanguage = loc;

            //
            // Initialize globals 
            //
            m_file = file;
            m_errorMessage_de = new HybridDictionary();
            m_errorMessage_en = new HybridDictionary();
            m_errorMessage_es = new HybridDictionary();
            m_errorMessage_fr = new HybridDictionary();
            m_errorMessage_ja = new HybridDictionary();
            m_displayName = new ListDictionary();
            m_description = new ListDictionary();
        }

        public ScriptLanguage CurrentLanguage
        {
            get { return m_currentLanguage; }
            set { m_currentLanguage = value; }
        }

        //
        // ScriptFile Properties
        //
        public string FileName
        {
            get { return m_file.Name; }
        }
        public string FileFullName
        {
            get { return m_file.FullName; }
        }
        public string Version
        {
            get { return m_version; }
        }

        public string GetScriptDisplayName(ScriptLanguage loc)
        {
            //
            // Get the displayname for the provided language
            //
            return (string)m_displayName[loc];
        }
        /// <summary>
        /// Falls back to the default language's name when the current language has none. The result
        /// is null if neither is defined.
        /// </summary>
        public string GetScriptDisplayName()
        {
            //
            // Get the displayname for the current language
            // (if not found the default language is retrieved)
            //
            string name = (string)m_displayName[m_currentLanguage];

            if (name == null)
                name = (string)m_displayName[m_defaultScriptLanguage];

            return name;
        }
        public string GetDescription(ScriptLanguage loc)
        {
            //
            // Get the description for the provided language
            //
            return (string)m_description[loc];
        }
        public string GetDescription()
        {
            //
            // Get the description for the current language
            // (if not found the default language is retrieved)
            //
            string desc = (string)m_description[m_currentLanguage];

            if (desc == null)
                desc = (string)m_description[m_defaultScriptLanguage];

            return desc;
        }

        //
        // Parse the file (only the commented lines are read)
        //
        public bool ParseFile()
        {
            // File must conform SCRIPT_NAME_XX (where XX is a language)
            using ( StreamReader sr = new StreamReader( m_file.OpenRead(), Encoding.Default ) )
            {
                string inLine;
                while ( null != ( inLine = sr.ReadLine() ) )
                {
                    // check blank lines 
                    if (inLine.Length == 0)
                        continue;

                    // must be a comment line
                    if (inLine[0] != '\'')
                        continue;

                    //
                    // we will allow for some script file attributes
                    // (don't know if we'll need this but it doesn't hurt)
                    //
                    // Attributes are only checked within the important part of the file.
                    // which is the commented portion of the file
                    // FORMAT: 
                    //
                    // 'CDFSCRIPT_VER           = x.xx
                    // 'CDFSCRIPT_DEFAULT_LANG  = en
                    // 
                    //

                    //
                    // CDFScript_VER
                    //
                    int ichVerSection;

                    ichVerSection = inLine.IndexOf ( "CDFSCRIPT_", StringComparison.OrdinalIgnoreCase );
                    // The line starts with an apostrophe, so a valid attribute name always begins
                    // at index 1 or later.
                    if ( ichVerSection > 0 )
                    {
                        int ichAfterAttrib = inLine.IndexOf ( "=", ichVerSection, StringComparison.OrdinalIgnoreCase );

                        // found it?
                        if ( ichAfterAttrib != -1 )
                        {
                            // The attribute name is everything from "CDFSCRIPT_" up to the first
                            // "=". The value is the rest of the line, trimmed at both ends.
                            string attrib      = inLine.Substring ( ichVerSection, ichAfterAttrib - ichVerSection );
                            string attribValue = inLine.Substring ( ichAfterAttrib + 1 );
                            attribValue = attribValue.TrimStart();
                            attribValue = attribValue.TrimEnd();

                            if (attribValue.Length != 0)
                            {

                                // get rid of any extra whitespace
                                attrib = attrib.TrimEnd( (char[])null );

                                // Set all known file attributes
                                attrib = attrib.ToUpper( CultureInfo.InvariantCulture );
                                // The plain attributes are handled first. A name matched here goes
                                // on to the next line, so it is never also read as a localized
                                // attribute.
                                switch ( attrib )
                                {
                                    case "CDFSCRIPT_VER":
                                        m_version = attribValue;
                                        continue;
                                    case "CDFSCRIPT_DEFAULT_LANG":
                                        // An unknown language code leaves the default language as
                                        // English, yet the default is still counted as set.
                                        GetLanguageFromString (attribValue, out m_defaultScriptLanguage );
                                        m_bDefaultScriptLanguageSet = true;
                                        continue;
                                }

                                //
                                // Potentially we can localize error messages, display names, descriptions in all
                                // supported languages within the file.
                                //
                                // FORMAT: 
                                // 'CDFSCRIPT_NAME_XX      = <the name>
                                // 'CDFSCRIPT_DESCRIPTION_XX  = <the description>
                                // 'CDFSCRIPT_ERRORnnnnnn_XX   = <Error message>
                                //

                                //
                                // Search for _ from the end of the attribute name which is the start of our language code
                                //
                                int ichLangCode = attrib.LastIndexOf ("_", StringComparison.OrdinalIgnoreCase);
                                // A name ending in "_" has no language code after it. Skipping it
                                // avoids an empty code string.
                                if ( attrib.EndsWith ( "_", StringComparison.OrdinalIgnoreCase ) ) continue; // invalid attribute 

                                //
                                // Get the string past the _ which we believe is a language code
                                //
                                string szLang = attrib.Substring ( ichLangCode + 1 );

                                //
                                // Verify that we have a language code
                                //
                                ScriptLanguage loc;
                                HybridDictionary err; 
                                // The code after the last "_" must be a supported language. This
                                // gives both the language and the error dictionary that goes with
                                // it.
                                if ( GetLanguageFromString ( szLang, out loc, out err ) )
                                {
                                    // Found a language ... 
                                    
                                    // get attribute name from the rest of the attribute
                                    string attribName = attrib.Substring ( 0, ichLangCode );

                                    //
                                    // Match against a valid string attribute
                                    //
                                    switch ( attribName )
                                    {
                                        case "CDFSCRIPT_NAME":
                                            m_displayName[loc] = attribValue;
                                            continue;
                                        case "CDFSCRIPT_DESCRIPTION":
                                            m_description[loc] = attribValue;
                                            continue;
                                    }

                                    //
                                    // We've got an error message
                                    // Get the error code
                                    //
                                    int ichErrStart = attribName.IndexOf ( "CDFSCRIPT_ERROR", StringComparison.OrdinalIgnoreCase );
                                    if ( ichErrStart != -1 )
                                    {
                                        // The digits after the prefix are the error number, so
                                        // "CDFSCRIPT_ERROR000012" gives the key 12. Convert throws
                                        // a FormatException if they are not numeric.
                                        string szErrCode = attribName.Substring ( "CDFSCRIPT_ERROR".Length ); // start after the "CDFSCIRPT_ERROR"

                                        // We have a message add it to dictionary with the errorCode as key
                                        if ( szErrCode.Length > 0 )
                                        {
                                            // A later line with the same error number and language
                                            // overwrites the earlier message.
                                            err [ Convert.ToInt32 ( szErrCode, CultureInfo.InvariantCulture ) ] = attribValue;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }   // end while reader has more data
            }

            // Verify that all the necessary attributes have been set.
            if ( ! CheckScriptFileClassRequirements() )
                return false;

            return true;
        }

        /// <summary>
        /// A script is accepted only when it declares a version and a default language, and gives
        /// both a name and a description in that default language.
        /// </summary>
        protected bool CheckScriptFileClassRequirements()
        {
            //
            // Make sure that all the necessary script file attributes have been set
            //
            if ( ! m_bDefaultScriptLanguageSet || m_version == null )
                return false;

            //
            // Make sure that all the necessary script file attributes have been set
            // for the default language
            //
            if ( m_displayName [ m_defaultScriptLanguage ] == null || 
                 m_description [ m_defaultScriptLanguage ] == null )
                 return false;
            
            return true;
        }


        /// <summary>
        /// Matching ignores case. An unknown code returns false and sets the language to English,
        /// because an out parameter must always be assigned.
        /// </summary>
        public static bool GetLanguageFromString ( string str, out ScriptLanguage lang )
        {
            str = str.ToUpper ( CultureInfo.InvariantCulture );
            switch ( str )
            {
                case "DE":
                    lang = ScriptLanguage.de;
                    break;
                case "EN":
                    lang = ScriptLanguage.en;
                    break;
                case "ES":
                    lang = ScriptLanguage.es;
                    break;
                case "FR":
                    lang = ScriptLanguage.fr;
                    break;
                case "JA":
                    lang = ScriptLanguage.ja;
                    break;
                default:
                    lang = ScriptLanguage.en;
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Succeeds only when the code names a supported language. Otherwise err is null and the
        /// caller skips the attribute.
        /// </summary>
        protected bool GetLanguageFromString ( string str, out ScriptLanguage lang, out HybridDictionary err )
        {
            if ( GetLanguageFromString ( str, out lang ) )
                return GetErrDictionaryFromLang ( lang, out err );

            err = null;
            return false;
        }

        protected bool GetErrDictionaryFromLang ( ScriptLanguage lang, out HybridDictionary err )
        {
            switch ( lang )
            {
                case ScriptLanguage.de:
                    err = this.m_errorMessage_de;
                    break;
                case ScriptLanguage.en:
                    err = this.m_errorMessage_en;
                    break;
                case ScriptLanguage.es:
                    err = this.m_errorMessage_es;
                    break;
                case ScriptLanguage.fr:
                    err = this.m_errorMessage_fr;
                    break;
                case ScriptLanguage.ja:
                    err = this.m_errorMessage_ja;
                    break;
                default:
                    err = null;
                    return false;
            }
            return true;
        }

        //
        // Get an error string for the default language or the specified language
        //
        // Note that the ScriptLanguage must be set before this method is called
        //
        public string GetErrorString ( int errorNum, ScriptLanguage loc )
        {
            // get the correct error dictionary
            HybridDictionary err;
            if ( ! GetErrDictionaryFromLang ( loc, out err ) )
                return GetDefaultErrorString ( errorNum );

            // attempt to retrieve error from list
            string msg = (string) err [ errorNum ];
            
            if ( msg == null || msg.Length == 0 )
                return GetDefaultErrorString ( errorNum );

            // find it.
            return msg;
        }

        /// <summary>
        /// Same as the overload above, but starts from the current language.
        /// </summary>
        public string GetErrorString ( int errorNum )
        {
            // get the correct error dictionary
            HybridDictionary err;
            if ( ! GetErrDictionaryFromLang ( m_currentLanguage, out err ) )
                return GetDefaultErrorString ( errorNum );

            // attempt to retrieve error from list
            string msg = (string) err [ errorNum ];

            if ( msg == null || msg.Length == 0 )
                return GetDefaultErrorString ( errorNum );

            // Found it
            return msg;
        }

        private string GetDefaultErrorString ( int errorNum )
        {
            // get the correct error dictionary
            HybridDictionary err;
            if ( ! GetErrDictionaryFromLang ( m_defaultScriptLanguage, out err ) )
                return LocalizedStrings.SscriptNoError( errorNum );

            // attempt to retrieve error from list
            string msg = (string) err [ errorNum ];
            
            if ( msg == null || msg.Length == 0 )
                return LocalizedStrings.SscriptNoError ( errorNum );

            // found it
            return msg;
        }

        //
        // Overrides
        //
        public override string ToString()
        {
            string name = (string)m_displayName[m_currentLanguage];

            if (name == null)
                name = (string)m_displayName[m_defaultScriptLanguage];

            return name;
        }
    }
}

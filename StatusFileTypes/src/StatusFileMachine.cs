using System;
using System.IO;
using System.Text;

namespace StatusFileTypes
{
    /// <summary>
    /// A section whose name is not one of the known types. Its name is kept so it can be used as
    /// the XML node name.
    /// </summary>
    public class StatusFileMachine : StatusFileObject
    {
        string _name;
        private static string[] _floatKeywords = new string[2] 
        { 
            "modelTipOdometer", 
            "supportTipOdometer"
        };

        public StatusFileMachine(string objName, string objBody) : base(objBody)
        {
            bool completed = false;
            try
            {
                // The keyword values are parsed before the name is stored. If parsing throws, the
                // object is disposed and _name is never set.
                ParseKeywordValues();
                _name = objName;
                completed = true;
            }
            finally
            {
                if (!completed)
                {
                    Dispose();
                }
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine( string.Format( "machineStatus({0})", _name) );
            sb.AppendLine( base.ToString() );
            return sb.ToString();
        }

        //------------------------------------------------------
        //  Run one off validation checks over the typed values
        //
        override public void ValidateTypedData(string DisplayUnits)
        {
            // The odometer values are rewritten with six decimal places. DisplayUnits is not used
            // here.
            FormatFloat(_floatKeywords, "F6");
            return;
        }


        //---------------------------------------------------------------------
        // Write the schema of the XMLContent(string sElement, StreamWriter wr)
        // method. This will be called by the external code to build the
        // entire schema.
        //
        override public void WriteXmlSchema(StreamWriter iostream)
        {
            DumpSchema(_keys, null, null, _floatKeywords, null, iostream);
        }


        //---------------------------------------------------------------------
        // Write the content of the FileObject to the stream, that will get
        // used to write the XMLfile.
        //
        override public void WriteXmlContent(string sElement, StreamWriter iostream)
        { 
            DumpXmlContent(sElement, _keys, null, null, _floatKeywords, null, iostream);
        }

        //---------------------------------------------------------------------
        // The XMLElement name for this machine
        //
        public string XmlNodeName
        {
            get 
            { 
                // The comparison ignores case for this name only, so any casing of it gives
                // "Mariner". Every other name is returned unchanged.
                if( _name.ToLowerInvariant().Equals("mariner"))
		            return "Mariner";
                return _name; 
            }
        }


        override protected  void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                try {
                }
                finally {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

    } // end class StatusFileMachine
}

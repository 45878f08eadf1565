using System;
using System.Collections;

namespace commonnet
{
    /// <summary>
    /// Column order and widths of a ConfigDataGrid, saved with the user's settings
    /// (BinaryFormatter), so it must stay serializable.
    /// </summary>
    [Serializable]
    public class ConfigDataGridSettings
    {
        private ArrayList _columnNameList;
        private ArrayList _columnWidthList;

        public ArrayList ColumnNameList
        {
            get { return _columnNameList; }
            set { _columnNameList = value; }
        }

        public ArrayList ColumnWidthList
        {
            get { return _columnWidthList; }
            set { _columnWidthList = value; }
        }
    }
}

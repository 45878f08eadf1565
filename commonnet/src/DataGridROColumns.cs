using System;
using System.Drawing;
using System.Windows.Forms;

namespace commonnet
{
    /// <summary>
    /// A read-only text column of a DataGrid. With CellSelectMode.Entire a click on a cell shows
    /// no edit box at all (the row is selected as a whole); with None the text can be selected and
    /// copied but not changed.
    /// </summary>
    public class DataGridROTextColumn : DataGridTextBoxColumn
    {
        private CellSelectMode _cellSelectMode = CellSelectMode.None;

        public DataGridROTextColumn()
        {
            this.ReadOnly = true;
        }

        public CellSelectMode CellSelectMode
        {
            get { return _cellSelectMode; }
            set { _cellSelectMode = value; }
        }

        protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly,
            string instantText, bool cellIsVisible)
        {
            if (_cellSelectMode == CellSelectMode.Entire)
            {
                return;
            }
            base.Edit(source, rowNum, bounds, true, instantText, cellIsVisible);
        }
    }

    /// <summary>
    /// A read-only column of durations ("H:MM" or "H:MM:SS"), shown as localized times
    /// ("12 hour(s) 31 minutes").
    /// </summary>
    public class DataGridRODurationColumn : DataGridROTextColumn
    {
        protected override object GetColumnValueAtRow(CurrencyManager source, int rowNum)
        {
            object value = base.GetColumnValueAtRow(source, rowNum);
            string s = value as string;
            if (s != null)
            {
                // Leading zeros go, as in the saved history: "00:45" shows as "0:45".
                s = s.TrimStart('0');
                if (s.StartsWith(":"))
                {
                    s = "0" + s;
                }
                return RaldezaUtil.LocalizeTimeRemaining(s);
            }
            return value;
        }
    }
}

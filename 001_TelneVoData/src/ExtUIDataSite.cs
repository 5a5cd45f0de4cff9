using System.Data;

namespace TelneVo.Data
{
    /// <summary>
    /// UI data whose values name registers and bits; a name without a slave is looked up in
    /// DefaultSlave.
    /// </summary>
    public class ExtUIData : UIData<ExtUIData, ExtUIDataItem>
    {
        public ProgramData.Slave DefaultSlave { get; set; }

        public ExtUIData(string name, ProgramData.Slave defaultSlave = null)
            : base(name)
        {
            DefaultSlave = defaultSlave;
        }

        public ExtUIData(DataTable dataTable, ProgramData.Slave defaultSlave = null)
            : base(dataTable)
        {
            DefaultSlave = defaultSlave;
        }
    }

    public class ExtUIDataItem : UIDataItem<ExtUIData, ExtUIDataItem>
    {
        public ExtUIDataItem(ExtUIData site, ExtUIDataItem parent, string name, string value)
            : base(site, parent, name, value)
        {
        }
    }
}

using System.Collections.Generic;
using EVREDOR.COM.PL.Model;

namespace EVREDOR.COM
{
    public static class GlobalCommands
    {
        /// <summary>
        /// Each "name : value" line of the About text as a field; other lines are left out.
        /// </summary>
        public static List<UIField> GetMsgFieldSet()
        {
            var fields = new List<UIField>();
            foreach (string line in CADClient.MsgHelper.GetMsgDetails().Split('\n'))
            {
                int separator = line.IndexOf(" : ");
                if (separator > 0)
                {
                    fields.Add(new UIField { Name = line.Substring(0, separator).Trim(), Value = line.Substring(separator + 3).Trim() });
                }
            }
            return fields;
        }
    }
}

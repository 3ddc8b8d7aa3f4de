namespace EVREDOR.COM.PL.Model
{
    /// <summary>
    /// One row of the column view: a name and its value.
    /// </summary>
    public class UIField
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}

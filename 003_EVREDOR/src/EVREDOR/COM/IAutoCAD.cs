namespace EVREDOR.COM
{
    /// <summary>
    /// Marks the host-side command class of the component.
    /// </summary>
    public interface IAutoCAD
    {
    }
}

/*
 * Empty common base for view models, adding nothing to ObservableObject.
 */
namespace Civil3DIL.Core.BaseVM
{
    public class BaseViewModel : ObservableObject
    {
    }
}

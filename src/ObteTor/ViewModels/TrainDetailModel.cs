using System.Windows;
using System.Windows.Threading;

namespace ObteTor.ViewModels
{
    /// <summary>
    /// Declared in ObteTor.ViewModels and has no members, unlike the other models, which sit in
    /// ObteTor.
    /// </summary>
    public class TrainDetailModel
    {
    }
}

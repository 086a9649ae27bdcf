/*
 * An empty bindable model that adds no members to BindableBase.
 */
using SyreBex.Common.Mvvm;

namespace SyreBex.Model
{
    public class ProblemPictureModel : BindableBase
    { 
    }
}

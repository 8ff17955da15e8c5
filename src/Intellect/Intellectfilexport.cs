/*
 * Declares one part of a partial class deriving from BLL.BllDisposable, with an empty public
 * parameterless constructor.
 */
namespace Intellect
{
    public partial class Intellectfilexport : BLL.BllDisposable
    {
        public Intellectfilexport()
        {
        }
    }
}

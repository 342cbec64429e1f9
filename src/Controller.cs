/*
 * Empty controller type that Framework.Init constructs.
 */
namespace Base
{
    public class Controller
    {
        public Controller()
        {
        }
    }
}

/*
 * Service whose GeneratePurr always returns the same fixed purr string.
 */
namespace Zaltanix.Test.MVC
{
    public class PurrController
    {
        public string GeneratePurr()
        {
            return "Purr";
        }
    }
}

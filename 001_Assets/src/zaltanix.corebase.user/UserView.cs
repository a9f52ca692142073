using Zaltanix.Frameworks.MVC;

namespace zaltanix.corebase.user
{
    public class UserView : View<UserModel>
    {
        protected override void Show(UserModel model)
        {
        }
    }
}

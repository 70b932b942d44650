/*
 * Binds UserModel to the MVC view base, and Show does nothing.
 */
using UnityEngine;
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

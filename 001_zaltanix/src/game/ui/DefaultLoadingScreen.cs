/*
 * A LoadingScreen subclass that adds no members of its own.
 */
using zaltanix.corebase;

namespace zaltanix.game.ui
{

    public class DefaultLoadingScreen : LoadingScreen
    {

    }

}

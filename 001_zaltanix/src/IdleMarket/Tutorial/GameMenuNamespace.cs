// Namespace that TutorialSystem imports; it uses nothing from it.
namespace GameMenu
{
}

/*
 * Zenject installer that binds the scene's ChatSettings and ChatController as singletons, the
 * controller under all its interfaces so Initialize and Dispose are called, and maps
 * ChatMessageFactory to ChatMessage.
 */
using UnityEngine;
using Zenject;

namespace zaltanix.core.game.chat
{
	public class DIChatInstaller : MonoInstaller
	{
		public ChatSettings chatSettings;
		public ChatController chatController;

		public override void InstallBindings() {
			Container.Bind<ChatSettings>().FromInstance(chatSettings).AsSingle();
			Container.BindAllInterfacesAndSelf<ChatController>().To<ChatController>().FromInstance(chatController).AsSingle();
			Container.BindFactory<IChatMessage, ChatMessageFactory>().To<ChatMessage>();
		}
	}
}

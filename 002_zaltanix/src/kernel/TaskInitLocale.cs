/*
 * Task that switches the localization to the device language, logs a failure or exception instead
 * of stopping, and always completes.
 */
using Zaltanix.Core.Game.Utils;
using UnityEngine;
using Zenject;

namespace zaltanix.kernel
{
    using zaltanix.corebase;
    using zaltanix.taskmanager;

    public class TaskInitLocale : Task
    {
        [Inject] private KernelSettings _kernelSettings;
        
        protected override void DoStart()
        {
            Debug.Log("TaskInitLocale!");
            dontRunAgain = true;

            try
            {
                if (!Language.SwitchLanguage(GetRequiredLanguage()))
                {
                    Debug.LogError("Local localization loading failed");
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("Local localization loading exception: " + e.Message);
            }

            // Reached on success, failure and exception alike, so boot is not held up here.
            Complete();
        }

        private LanguageCode GetRequiredLanguage()
        {
            // Maps the device language to a LanguageCode; KernelSettings.forcedLanguage is not
            // consulted.
            return LanguageUtil.GetLanguageCode(LanguageUtil.GetDeviceLanguage());
        }
    }
}

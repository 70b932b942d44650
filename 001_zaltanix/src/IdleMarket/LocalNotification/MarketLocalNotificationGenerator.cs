/*
 * Builds the local push notifications to schedule from the MarketSystem and GameplaySystem found
 * in the scene. The manager notification is always included. The video multiplier and video reward
 * entries are added only when their countdowns are positive. CreateNotification turns a key into
 * localized text from the NATIVE table and uses the app name as the title.
 */
using zaltanix.localpushnotification;
using System.Collections.Generic;
using UnityEngine;
using zaltanix.corebase;
using Zaltanix.Core;
using Zaltanix.IdleMarket.Market;
using Zenject;
using zaltanix.coreserver.controllers;

namespace Zaltanix.IdleMarket.LocalNotification
{
    public class MarketLocalNotificationGenerator : LocalPushNotificationGenerator
    {
        private bool isDebug;

        [Inject]
        private GameSettings _gameSettings;
        [Inject]
        private ServerTimeController _serverTimeController;

        public override PendingNotification[] GenerateNotifications()
        {
            MarketSystem marketSystem = GameObject.FindObjectOfType<MarketSystem>();
            
            if (marketSystem == null)
            {
                // With no market in the scene, the method returns null rather than an empty array.
                return null;
            }
            
            List<PendingNotification> notifications = new List<PendingNotification>();

            int timestamp = _serverTimeController.GetServerTimestamp();

            float remainingTimeManager = marketSystem.GeneralManagerTime;
            // The manager delay is taken directly from GeneralManagerTime.
            PendingNotification managerNotification = CreateNotification("MANAGER", remainingTimeManager, "MANAGER");
            notifications.Add(managerNotification);

            MarketModel marketModel = marketSystem.GetModel();
            if (marketModel != null)
            {
                // Seconds left on the multiplier, measured against server time: a finish of 1000
                // with now at 940 gives 60.
                int adPowerUpTimeCountdown = marketModel.finishVideoPowerUpTimestamp - timestamp;
                if (adPowerUpTimeCountdown > 0)
                {
                    PendingNotification adPowerUpNotification = CreateNotification("VIDEO_MULTIPLIER", adPowerUpTimeCountdown, "VIDEO_MULTIPLIER");
                    notifications.Add(adPowerUpNotification);
                }
            }

            GameplaySystem gameplaySystem = GameObject.FindObjectOfType<GameplaySystem>();
            if (gameplaySystem != null)
            {
                int rewardAdTimeLeft = gameplaySystem.GetVideoBonusTimeLeft();
                if(rewardAdTimeLeft > 0)
                {
                    PendingNotification dailyReward = CreateNotification("DAILY_REWARD", rewardAdTimeLeft, "VIDEO_REWARD_BONUS");
                    notifications.Add(dailyReward);
                }
            }

            return notifications.ToArray();
        }

        private PendingNotification CreateNotification(string key, double duration, string trackingType)
        {
            string title = _gameSettings.APP_NAME;
            // The subtitle and ticker are looked up as the key plus _TITLE or _TICKER, for example
            // MANAGER_TITLE.
            string subtitle = Language.Get(key + "_TITLE", "NATIVE");
            string ticker = Language.Get(key + "_TICKER", "NATIVE");

            if (isDebug)
            {
                // Logs the delay as hours, minutes and seconds: 3725 seconds prints 1 : 2 : 5, and
                // whole days are not shown.
                System.TimeSpan t = System.TimeSpan.FromSeconds(duration);

                Debug.LogError($"NOTIFICATION:  TITLE: {title} SUBTITLE: {subtitle} DURATION: {t.Hours} : {t.Minutes} : {t.Seconds}");
            }

            return new PendingNotification(title, subtitle, ticker, trackingType, duration, -1, false);
        }
    }
}

using zaltanix.core.model.character;
using zaltanix.buildings;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.user;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace zaltanix.corebase.user
{
    /// <summary>
    /// Defines the UserController class. Controller between model and view for user.
    /// </summary>
    public class UserController : MonoController<UserModel, UserView>
    {
        /// <summary> 
        /// Private member. Instance of the IMessageBusGlobalSubscriber interface.  Kernel's message bus
        /// </summary>
        [Inject]
        private IMessageBusGlobalSubscriber dispatcher;

        /// <summary> 
        /// Private member. Instance of the UserView class.
        /// </summary>
        [Inject(Id = "localUserView")]
        private UserView view;

        /// <summary>
        /// Private member. Instance of the BuildingSystem class.
        /// </summary>
        [Inject]
        private BuildingSystem _buildingSystem;

        /// <summary>
        /// Private member. Instance of the CallFactory class.
        /// </summary>
        [Inject]
        private CallFactory _callFactory;

        /// <summary>
        /// Private member. Instance of the IWarehouse, Character objects class.
        /// </summary>
        [Inject]
        private IWarehouse<Character> _characterWarehouse;

        /// <summary>
        /// Protected member. for subscriptions. List of IDisposable interfaces.
        /// </summary>
        protected List<IDisposable> localSubscriptions = new List<IDisposable>();

        /// <summary>
        /// Method called on destroy events.
        /// </summary>
        public override void Dispose()
        {
        }

        /// <summary>
        /// Initializes the UserController class, sets the view.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            Show(view.Model);
        }

        /// <summary>
        /// Uses the ObservableExtensions class to subscribe an elo ID to a value, registers the subscription.
        /// </summary>
        /// <param name="lambda">Lambda expression to the subscription.</param>
        /// <returns> Instance of the IDisposable interface.</returns>
        public IDisposable SubscribeElo(Action<int> lambda)
        {
            // Stored so UnSubscribeLocalAll can dispose it later with the others.
            IDisposable subscription = view.Model.elo.Subscribe(lambda);
            localSubscriptions.Add(subscription);
            return subscription;
        }

        /// <summary>
        /// Subscribes to the instance of the local user view, of the name of the resource value.
        /// </summary>
        /// <param name="resourceName">Resource name.</param>
        /// <param name="lambda">Lambda expression to the subscription.</param>
        /// <returns> Instance of the IDisposable interface.</returns>
        public IDisposable SubscribeLocal(string resourceName, Action<int> lambda)
        {
            if (!view.Model.resources.ContainsKey(resourceName))
            {
                // An unknown resource gives null, so callers must check before unsubscribing.
                return null;
            }

            IDisposable subscription = view.Model.resources[resourceName].Subscribe(lambda);
            localSubscriptions.Add(subscription);
            return subscription;
        }

        /// <summary>
        /// Unsubscribes a instance of IDisposable.
        /// </summary>
        /// <param name="subscription">Instance of IDisposable.</param>
        public void UnSubscribeLocal(IDisposable subscription)
        {
            if (localSubscriptions.Contains(subscription))
            {
                localSubscriptions.Remove(subscription);
            }
            // Disposed even when the subscription was not in the list; a null argument throws
            // here.
            subscription.Dispose();
        }
        
        /// <summary>
        /// Unsubscribes all instances on the local subscrions list. 
        /// </summary>
        public void UnSubscribeLocalAll()
        {
            foreach(var subscription in localSubscriptions)
            {
                subscription.Dispose();
            }

            // Cleared after disposing so a second call does not dispose the same subscriptions
            // again.
            localSubscriptions.Clear();
        }

        /// <summary>
        /// Gets the resource amount from the resource's name.
        /// </summary>
        /// <param name="resourceName">Resource name.</param>
        /// <returns>Integer, amount of the resource.</returns>
        public int GetResourceAmount(string resourceName)
        {
            // Unknown resources and a missing view or model read as 0, not as an error.
            if (view != null && view.Model != null && view.Model.resources.ContainsKey(resourceName))
            {
                return view.Model.resources[resourceName].Value;
            }

            return 0;
        }
                
        /// <summary>
        /// Adds or subtract amount from the resource's name.
        /// </summary>
        /// <param name="resourceName">Resource name.</param>
        /// <param name="amount">Amount of resources to add or subtract in total.</param>
        /// <returns>Integer, result of this operation.</returns>
        public int AddResourceAmount(string resourceName, int amount)
        {
            // Unknown names are ignored and give 0; nothing stops the value from going below zero.
            if (view.Model.resources.ContainsKey(resourceName))
            {
                view.Model.resources[resourceName].Value = view.Model.resources[resourceName].Value + amount;
                return GetResourceAmount(resourceName);
            }

            return 0;
        }

        /// <summary>
        /// Subtract a certain amount from the resource's name.
        /// </summary>
        /// <param name="resourceName">Resource name.</param>
        /// <param name="amount">Amount of resources to subtract.</param>
        /// <returns>Integer, result of this operation.</returns>
        public int SpendResource(string resourceName, int amount)
        {
            if (view.Model.resources.ContainsKey(resourceName))
            {
                // No check for enough of the resource, so spending 5 from 3 leaves -2.
                view.Model.resources[resourceName].Value = view.Model.resources[resourceName].Value - amount;
                return GetResourceAmount(resourceName);
            }

            return 0;
        }

        /// <summary>
        /// Purschase resources from premium resources.
        /// Premium resources -> gems.
        /// </summary>
        /// <param name="premiumResource">Premium resource name.</param>
        /// <param name="resourceName">Resource name.</param>
        /// <param name="amount">Amount of resources.</param>
        /// <returns></returns>
        public bool ConvertResourcesFromPremium(string premiumResource, string resourceName, int amount)
        {
            //call server
            //call server 
            CallUserConvertResource call = _callFactory.Create<CallUserConvertResource>();
            int premiumNeeded = _buildingSystem.GetPremiumForResource(resourceName, amount);

            //validate premium is enough.
            if (view.Model.resources[premiumResource].Value >= premiumNeeded)
            {
                call.amount = amount;
                call.resource = resourceName;
                call.Call(
                (a) =>
                {
                },
                (a) =>
                {
                    //Error de red
                    dispatcher.Notify(new SyncErrorEvent());
                }
                );

                //reduce premium amount
                view.Model.resources[premiumResource].Value -= premiumNeeded;

                //add resource amount
                view.Model.resources[resourceName].Value += amount;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the Id of the user model.
        /// </summary>
        /// <returns>String, ID value of the user model.</returns>
        public string GetIdUser()
        {
            return view.Model.Id;
        }

        /// <summary>
        /// Gets the nick of the user model.
        /// </summary>
        /// <returns>String, nick value of the user model.</returns>
        public string GetNick()
        {
            return view.Model.nick.Value;
        }

        /// <summary>
        /// Gets the elo of the user model.
        /// </summary>
        /// <returns>Integer, elo value of the user model.</returns>
        public int GetElo()
        {
            return view.Model.elo.Value;
        }

        /// <summary>
        /// Gets the shield until of the user model.
        /// </summary>
        /// <returns>String, shield until value of the user model.</returns>
        public string GetShieldUntil()
        {
            return view.Model.ShieldUntil;
        }

        /// <summary>
        /// Gets the last attack recieved of the user model.
        /// </summary>
        /// <returns>String, last attack recieved of the user model.</returns>
        public string GetLastAttackRecieved()
        {
            return view.Model.LastAttackRecieved;
        }

        /// <summary>
        /// Gets the social network data of the user model.
        /// </summary>
        /// <returns> Instance of the dictionary, social network data values.</returns>
        public Dictionary<string, UserModel.SocialNetworkData> GetSocialNetworkData()
        {
            return view.Model.social_network_data;
        }

        /// <summary>
        /// Gets the social network data of the user model.
        /// </summary>
        /// <param name="socialNetwork">Name of the social network on table.</param>
        /// <returns>social network data.</returns>
        public UserModel.SocialNetworkData GetSocialNetworkDataByName(string socialNetwork)
        {
            UserModel.SocialNetworkData socialNetworkdata = null;

            if (view.Model.social_network_data.TryGetValue(socialNetwork, out socialNetworkdata))
            {
                return socialNetworkdata;
            }

            return null;
        }

        /// <summary>
        /// Gets the user's current level.
        /// </summary>
        /// <returns>Current level or -1 if there were no data</returns>
        public int GetUserCurrentLevel()
        {
            // The main character is stored under "MAIN_PLAYER-" plus the user id; with no such
            // character this returns -1.
            Character mainPlayer = _characterWarehouse.Find("MAIN_PLAYER-" + View.Model.id_user);
            return mainPlayer != null ? mainPlayer.Level : -1;
        }
    }
}

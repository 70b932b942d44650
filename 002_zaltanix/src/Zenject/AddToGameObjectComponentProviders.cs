/*
 * Supplies the game object that a component of ComponentType is added to during resolution. One
 * provider hands back a game object fixed at construction, and the other asks the container for a
 * new empty one. Both pass the container, type, identifier and extra arguments to the base class,
 * and override only GetGameObject.
 */
using System;
using System.Collections.Generic;
using ModestTree;

namespace Zenject
{
    public class AddToExistingGameObjectComponentProvider : AddToGameObjectComponentProviderBase
    {
        readonly UnityEngine.GameObject _gameObject;

        public AddToExistingGameObjectComponentProvider(
            UnityEngine.GameObject gameObject, DiContainer container, Type componentType, string concreteIdentifier, List<TypeValuePair> extraArguments)
            : base(container, componentType, concreteIdentifier, extraArguments)
        {
            _gameObject = gameObject;
        }

        protected override UnityEngine.GameObject GetGameObject(InjectContext context)
        {
            return _gameObject;
        }
    }

    public class AddToNewGameObjectComponentProvider : AddToGameObjectComponentProviderBase
    {
        readonly string _gameObjectName;
        readonly string _groupName;

        public AddToNewGameObjectComponentProvider(
            DiContainer container, Type componentType, string concreteIdentifier, List<TypeValuePair> extraArguments,
            string gameObjectName, string groupName)
            : base(container, componentType, concreteIdentifier, extraArguments)
        {
            _gameObjectName = gameObjectName;
            _groupName = groupName;
        }

        protected override UnityEngine.GameObject GetGameObject(InjectContext context)
        {
            // The name is the first non-null of the given name, the concrete identifier and
            // ComponentType.Name(). With both strings null and a type named Foo, the object is
            // called Foo. Each call runs CreateEmptyGameObject again, so this override reuses no
            // object.
            return Container.CreateEmptyGameObject(
                _gameObjectName ?? ConcreteIdentifier ?? ComponentType.Name(), _groupName);
        }
    }
}

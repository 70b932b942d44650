/*
 * Zenject installer for the security namespace; its InstallBindings registers no bindings.
 */
using zaltanix.audio;
using UnityEngine;
using Zenject;

namespace zaltanix.security {
    public class DISecurityInstaller : MonoInstaller<DISecurityInstaller> {
        
        public override void InstallBindings() {
           
        }
        
    }
}

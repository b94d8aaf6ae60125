/*
 * A UI Image that can put itself into and take itself out of the LocalizationManager registry;
 * nothing here calls RegistComponent automatically, so its owner must do it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Framework
{
    public class LocalizationImageComponent : Image, ILocalizationComponent
    {
        [SerializeField]
        private LocalizationImageFormat ImageFormat = new LocalizationImageFormat();

        public void RegistComponent()
        {
            LocalizationManager.Instance.RegistLocalizationComponent(this);
        }

        public void UnregistComponent()
        {
            LocalizationManager.Instance.UnregistLocalizationComponent(this);
        }

        public void OnLocalization()
        {
        }
    }
}

using MaskAttack.Core.Model;
using MaskAttack.Core.Services;
using ProjectTemplate;
using UnityEngine;
using UnityEngine.InputSystem;
using Zenject;

namespace MaskAttack.Core.Installers
{
    /// <summary>
    /// Binds the game's services for the scene: navigation, local players, selection, gameplay
    /// and input, with the per-player action asset and the selection config set on the installer.
    /// </summary>
    public class MaskAttackInstaller : BaseInstaller
    {
        #region Fields
        [Header("Input")]
        [SerializeField] private InputActionAsset m_PlayerActionsTemplate;

        [Header("Players")]
        [SerializeField] private PlayerSelectionConfig m_PlayerSelectionConfig;
        #endregion

        public override void InstallBindings()
        {
            base.InstallBindings();

            Container.BindInstance(m_PlayerSelectionConfig);
            // Each player's actions are a copy of this template, so players never share an asset.
            Container.Bind<IInputActionsFactory>()
                .To<InputActionsFactory_CloneAssetImpl>()
                .AsSingle()
                .WithArguments(m_PlayerActionsTemplate);

            // Bound to all their interfaces, so IInitializable, ITickable and IDisposable are
            // called by the scene context as well.
            Container.BindInterfacesAndSelfTo<NavigationService_MainImpl>().AsSingle();
            Container.BindInterfacesAndSelfTo<LocalPlayerService_MainImpl>().AsSingle();
            Container.BindInterfacesAndSelfTo<PlayerSelectionService_MainImpl>().AsSingle();
            Container.BindInterfacesAndSelfTo<GameplayService_MainImpl>().AsSingle();

            // The factory gives each character its own input service; the single one below is the
            // IInputService that PlayerVM injects, reading every device.
            Container.BindFactory<InputService_MainImpl, InputService_MainImpl.Factory>();
            Container.BindInterfacesTo<InputService_MainImpl>().AsSingle();
        }
    }
}

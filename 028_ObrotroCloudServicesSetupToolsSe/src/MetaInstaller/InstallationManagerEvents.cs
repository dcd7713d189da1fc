using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;


namespace Obrotro.CloudServices.SetupTools.Setup.MetaInstaller
{


    using System;




    /// <summary>
    /// <para>
    /// The <see cref="InstallationManagerEvents" /> class is used to wrap all of WiX's Burn engine events.
    /// </para>
    /// <para>
    /// Each time the <see cref="BootstrapperApplication" /> performs some sort of "event" we must pass that event up the chain, event by event, it is a lot of work.
    /// The <see cref="InstallationManagerEvents" /> does this work for us: every event raised by the <see cref="BootstrapperApplication" /> is
    /// raised again here with the <see cref="InstallationManager" /> as the sender.
    /// </para>
    /// <para>
    /// Here is a link that provides some basic documentation on <see cref="BootstrapperApplication" />, there is not a lot around at present
    /// it is something you get to for a more custom solution once you understand the basics of Burn and WIX i.e. The basic requirements of a bootstrapper.
    /// </para>
    /// <para>
    /// <see href="https://github.com/wixtoolset/issues/wiki/Getting-started-with-BOOTSTRAPPER_APPLICATION_DATA">Getting Started with BOOTSTRAPPER_APPLICATION_DATA</see>
    /// </para>
    /// </summary>
    public sealed class InstallationManagerEvents
    {


        /// <summary>
        /// Initializes a new instance of the <see cref="InstallationManagerEvents" /> class.
        /// </summary>
        /// <param name="bootstrapper">The <see cref="BootstrapperApplication" /> to subscribe these events to.</param>
        /// <param name="installationManager">The <see cref="InstallationManager" />.</param>
        internal InstallationManagerEvents(BootstrapperApplication bootstrapper, InstallationManager installationManager)
        {
            // This must be assigned before the subscriptions below, because each one goes through
            // this property. A null bootstrapper throws NullReferenceException on the first
            // subscription, and no events are forwarded at all.
            Bootstrapper = bootstrapper;
            // The lambdas below read this property each time an event fires rather than capturing
            // its value now. Reassigning it later changes the sender for every event after that,
            // and a null value is passed on as a null sender.
            this.InstallationManager = installationManager;

            // Subscribe to events from the Bootstrapper Application.
            Bootstrapper.ApplyBegin += (s, e) => this.ApplyBegin?.Invoke(this.InstallationManager, e);
            // Each forward discards the engine's own sender and passes the same args object on
            // unchanged. A value a listener writes into it, such as its Result, is therefore what
            // the engine sees once the handler returns. With no listener attached, the
            // null-conditional call does nothing and the args keep the values they arrived with.
            Bootstrapper.ApplyComplete += (s, e) => this.ApplyComplete?.Invoke(this.InstallationManager, e);
            // Nothing here switches threads. Listeners run synchronously on whichever thread the
            // engine raised the event on, so a WPF listener that touches controls must marshal to
            // the UI thread itself.
            Bootstrapper.CacheAcquireBegin += (s, e) => this.CacheAcquireBegin?.Invoke(this.InstallationManager, e);
            Bootstrapper.CacheAcquireComplete += (s, e) => this.CacheAcquireComplete?.Invoke(this.InstallationManager, e);
            // This can fire many times for each package. Every call runs all listeners before
            // returning to the engine, so slow handlers hold up acquisition.
            Bootstrapper.CacheAcquireProgress += (s, e) => this.CacheAcquireProgress?.Invoke(this.InstallationManager, e);
            Bootstrapper.CacheBegin += (s, e) => this.CacheBegin?.Invoke(this.InstallationManager, e);
            Bootstrapper.CacheComplete += (s, e) => this.CacheComplete?.Invoke(this.InstallationManager, e);
            // The Begin and Complete pairs are forwarded independently. A listener attached
            // between the two sees a Complete without its matching Begin.
            Bootstrapper.CachePackageBegin += (s, e) => this.CachePackageBegin?.Invoke(this.InstallationManager, e);
            Bootstrapper.CachePackageComplete += (s, e) => this.CachePackageComplete?.Invoke(this.InstallationManager, e);
            Bootstrapper.CacheVerifyBegin += (s, e) => this.CacheVerifyBegin?.Invoke(this.InstallationManager, e);
            Bootstrapper.CacheVerifyComplete += (s, e) => this.CacheVerifyComplete?.Invoke(this.InstallationManager, e);
            // When several listeners are attached they run in subscription order on the one args
            // object. A later listener can overwrite what an earlier one set, and the last writer
            // decides.
            Bootstrapper.DetectBegin += (s, e) => this.DetectBegin?.Invoke(this.InstallationManager, e);
            Bootstrapper.DetectComplete += (s, e) => this.DetectComplete?.Invoke(this.InstallationManager, e);
            // The args must be changed here, before this handler returns, for the choice to ignore
            // the forward compatible bundle to reach the engine. Setting them later from another
            // thread has no effect on this call.
            Bootstrapper.DetectForwardCompatibleBundle += (s, e) => this.DetectForwardCompatibleBundle?.Invoke(this.InstallationManager, e);
            Bootstrapper.DetectMsiFeature += (s, e) => this.DetectMsiFeature?.Invoke(this.InstallationManager, e);
            Bootstrapper.DetectPackageBegin += (s, e) => this.DetectPackageBegin?.Invoke(this.InstallationManager, e);
            Bootstrapper.DetectPackageComplete += (s, e) => this.DetectPackageComplete?.Invoke(this.InstallationManager, e);
            // Any decision about the prior bundle has to be written into these args during the
            // call. Keeping a reference to the args for later does not feed a later choice back to
            // the engine.
            Bootstrapper.DetectPriorBundle += (s, e) => this.DetectPriorBundle?.Invoke(this.InstallationManager, e);
            // This is raised once for each related bundle the engine finds, so listeners that
            // collect the results must expect zero, one or many calls.
            Bootstrapper.DetectRelatedBundle += (s, e) => this.DetectRelatedBundle?.Invoke(this.InstallationManager, e);
            Bootstrapper.DetectRelatedMsiPackage += (s, e) => this.DetectRelatedMsiPackage?.Invoke(this.InstallationManager, e);
            Bootstrapper.DetectTargetMsiPackage += (s, e) => this.DetectTargetMsiPackage?.Invoke(this.InstallationManager, e);
            Bootstrapper.DetectUpdateBegin += (s, e) => this.DetectUpdateBegin?.Invoke(this.InstallationManager, e);
            Bootstrapper.DetectUpdateComplete += (s, e) => this.DetectUpdateComplete?.Invoke(this.InstallationManager, e);
            // If no listener is attached, the args are returned as they came and the engine goes
            // ahead with its own elevation choice.
            Bootstrapper.Elevate += (s, e) => this.Elevate?.Invoke(this.InstallationManager, e);
            // The engine waits for this call to return before acting on the error. A listener that
            // blocks here, for example on a dialog, stalls the whole installation until it
            // returns.
            Bootstrapper.Error += (s, e) => this.Error?.Invoke(this.InstallationManager, e);
            Bootstrapper.ExecuteBegin += (s, e) => this.ExecuteBegin?.Invoke(this.InstallationManager, e);
            Bootstrapper.ExecuteComplete += (s, e) => this.ExecuteComplete?.Invoke(this.InstallationManager, e);
            // The alternate action has to be chosen within this call. An exception thrown by a
            // listener leaves this lambda and reaches the engine's calling code.
            Bootstrapper.ExecuteFilesInUse += (s, e) => this.ExecuteFilesInUse?.Invoke(this.InstallationManager, e);
            // This fires for each MSI message while a package runs. Handlers here sit on the path
            // of every message and should return quickly.
            Bootstrapper.ExecuteMsiMessage += (s, e) => this.ExecuteMsiMessage?.Invoke(this.InstallationManager, e);
            Bootstrapper.ExecutePackageBegin += (s, e) => this.ExecutePackageBegin?.Invoke(this.InstallationManager, e);
            Bootstrapper.ExecutePackageComplete += (s, e) => this.ExecutePackageComplete?.Invoke(this.InstallationManager, e);
            Bootstrapper.ExecutePatchTarget += (s, e) => this.ExecutePatchTarget?.Invoke(this.InstallationManager, e);
            // This fires repeatedly during execution. Whatever a listener writes into the args on
            // the last call before returning is what the engine reads.
            Bootstrapper.ExecuteProgress += (s, e) => this.ExecuteProgress?.Invoke(this.InstallationManager, e);
            Bootstrapper.PlanBegin += (s, e) => this.PlanBegin?.Invoke(this.InstallationManager, e);
            Bootstrapper.PlanComplete += (s, e) => this.PlanComplete?.Invoke(this.InstallationManager, e);
            Bootstrapper.PlanMsiFeature += (s, e) => this.PlanMsiFeature?.Invoke(this.InstallationManager, e);
            Bootstrapper.PlanPackageBegin += (s, e) => this.PlanPackageBegin?.Invoke(this.InstallationManager, e);
            Bootstrapper.PlanPackageComplete += (s, e) => this.PlanPackageComplete?.Invoke(this.InstallationManager, e);
            // The action a listener chooses for a related bundle is taken from these args when the
            // call returns. With no listener, the engine's planned action stands.
            Bootstrapper.PlanRelatedBundle += (s, e) => this.PlanRelatedBundle?.Invoke(this.InstallationManager, e);
            Bootstrapper.PlanTargetMsiPackage += (s, e) => this.PlanTargetMsiPackage?.Invoke(this.InstallationManager, e);
            // This is the overall progress event and is raised often. As with the other progress
            // forwards, listener time is added directly to the engine's time.
            Bootstrapper.Progress += (s, e) => this.Progress?.Invoke(this.InstallationManager, e);
            Bootstrapper.RegisterBegin += (s, e) => this.RegisterBegin?.Invoke(this.InstallationManager, e);
            Bootstrapper.RegisterComplete += (s, e) => this.RegisterComplete?.Invoke(this.InstallationManager, e);
            Bootstrapper.ResolveSource += (s, e) => this.ResolveSource?.Invoke(this.InstallationManager, e);
            // This is forwarded like any other event. Whether a restart actually follows depends
            // only on what the engine does with the args afterwards.
            Bootstrapper.RestartRequired += (s, e) => this.RestartRequired?.Invoke(this.InstallationManager, e);
            // Shutdown is forwarded like every other event. Listeners still attached at this point
            // run before the engine finishes.
            Bootstrapper.Shutdown += (s, e) => this.Shutdown?.Invoke(this.InstallationManager, e);
            Bootstrapper.SystemShutdown += (s, e) => this.SystemShutdown?.Invoke(this.InstallationManager, e);
            Bootstrapper.UnregisterBegin += (s, e) => this.UnregisterBegin?.Invoke(this.InstallationManager, e);
            // No subscription is ever removed, so the engine keeps this object and its
            // InstallationManager reachable for as long as the bootstrapper lives. A second
            // instance built on the same bootstrapper adds a second set of forwards, and the
            // engine's args then pass through the listeners of both.
            Bootstrapper.UnregisterComplete += (s, e) => this.UnregisterComplete?.Invoke(this.InstallationManager, e);


        }


        /// <summary>
        /// <see cref="Bootstrapper" /> contains an instance of the <see cref="BootstrapperApplication" /> which is assigned in the
        /// constructor.
        /// </summary>
        BootstrapperApplication Bootstrapper { get; set; }

        /// <summary>
        /// Contains the <see cref="InstallationManager" />.
        /// </summary>
        InstallationManager InstallationManager { get; set; }

        #region Events

        /// <summary>
        /// <para>
        /// Occurs before installation packages have begun executing.
        /// </para>
        /// <para>
        /// Use the <see cref="ApplyBeginEventArgs" /> to prevent the bundle from shutting down.
        /// </para>
        /// </summary>
        public event EventHandler<ApplyBeginEventArgs> ApplyBegin;

        /// <summary>
        /// <para>
        /// Occurs after all packages have finished executing.
        /// </para>
        /// <para>
        /// Use the <see cref="ApplyCompleteEventArgs" /> to prevent the bundle from shutting down.
        /// </para>
        /// </summary>
        public event EventHandler<ApplyCompleteEventArgs> ApplyComplete;

        /// <summary>
        /// Occurs when the Burn engine begins acquiring changes to the machine.
        /// </summary>
        public event EventHandler<CacheAcquireBeginEventArgs> CacheAcquireBegin;

        /// <summary>
        /// Occurs when the Burn engine has completed acquiring changes to the machine.
        /// </summary>
        public event EventHandler<CacheAcquireCompleteEventArgs> CacheAcquireComplete;

        /// <summary>
        /// Occurs when the progress for acquisition of a package changes.
        /// </summary>
        public event EventHandler<CacheAcquireProgressEventArgs> CacheAcquireProgress;

        /// <summary>
        /// <para>
        /// Occurs when Setup begins installation-time caching of packages.
        /// </para>
        /// <para>
        /// Use the <see cref="CacheBeginEventArgs" /> to prevent the bundle from shutting down.
        /// </para>
        /// </summary>
        public event EventHandler<CacheBeginEventArgs> CacheBegin;

        /// <summary>
        /// Occurs when the Burn engine has completed caching changes to the machine.
        /// </summary>
        public event EventHandler<CacheCompleteEventArgs> CacheComplete;

        /// <summary>
        /// Occurs when the Burn engine begins caching changes to a package.
        /// </summary>
        public event EventHandler<CachePackageBeginEventArgs> CachePackageBegin;

        /// <summary>
        /// Occurs when the Burn engine has completed caching changes to a package.
        /// </summary>
        public event EventHandler<CachePackageCompleteEventArgs> CachePackageComplete;

        /// <summary>
        /// Occurs when the Burn engine begins verifying a package.
        /// </summary>
        public event EventHandler<CacheVerifyBeginEventArgs> CacheVerifyBegin;

        /// <summary>
        /// Occurs when the Burn engine has completed verifying a package.
        /// </summary>
        public event EventHandler<CacheVerifyCompleteEventArgs> CacheVerifyComplete;

        /// <summary>
        /// <para>
        /// Occurs when Setup beings detection for changes to install, uninstall, or modify.
        /// </para>
        /// <para>
        /// Use the DetectBeginEventArgs to prevent the bundle from shutting down.
        /// </para>
        /// </summary>
        public event EventHandler<DetectBeginEventArgs> DetectBegin;

        /// <summary>
        /// Occurs after changes have been detected for the products and packages this Setup controls.
        /// </summary>
        public event EventHandler<DetectCompleteEventArgs> DetectComplete;

        /// <summary>
        /// <para>
        /// Occurs when detection determines this bundle is forward compatible and forwarding is required.
        /// </para>
        /// <para>
        /// Use the <see cref="DetectForwardCompatibleBundleEventArgs" /> to ignore the forward compatible
        /// bundle and offer to install again.
        /// </para>
        /// </summary>
        public event EventHandler<DetectForwardCompatibleBundleEventArgs> DetectForwardCompatibleBundle;

        /// <summary>
        /// <para>
        /// Occurs when detection of an MSI feature has completed.
        /// </para>
        /// </summary>
        public event EventHandler<DetectMsiFeatureEventArgs> DetectMsiFeature;

        /// <summary>
        /// <para>
        /// Occurs when detection of a package is beginning.
        /// </para>
        /// <para>
        /// Use the <see cref="DetectPackageBeginEventArgs" /> to prevent the bundle from shutting down.
        /// </para>
        /// </summary>
        public event EventHandler<DetectPackageBeginEventArgs> DetectPackageBegin;

        /// <summary>
        /// <para>
        /// Occurs when detection for a package is complete.
        /// </para>
        /// </summary>
        public event EventHandler<DetectPackageCompleteEventArgs> DetectPackageComplete;

        /// <summary>
        /// <para>
        /// Occurs when detection discovers a prior installation of this bundle.
        /// </para>
        /// <para>
        /// Use the <see cref="DetectPriorBundleEventArgs" /> to prevent the prior version from being
        /// removed.
        /// </para>
        /// </summary>
        public event EventHandler<DetectPriorBundleEventArgs> DetectPriorBundle;

        /// <summary>
        /// Occurs when detection discovers a related bundle.
        /// </summary>
        public event EventHandler<DetectRelatedBundleEventArgs> DetectRelatedBundle;

        /// <summary>
        /// <para>
        /// Occurs when detection of a related package is beginning.
        /// </para>
        /// </summary>
        public event EventHandler<DetectRelatedMsiPackageEventArgs> DetectRelatedMsiPackage;

        /// <summary>
        /// <para>
        /// Occurs when detection for an MSI package has completed.
        /// </para>
        /// </summary>
        public event EventHandler<DetectTargetMsiPackageEventArgs> DetectTargetMsiPackage;

        /// <summary>
        /// Occurs when detection of an update bundle is beginning.
        /// </summary>
        public event EventHandler<DetectUpdateBeginEventArgs> DetectUpdateBegin;

        /// <summary>
        /// Occurs when an update to this bundle has been detected.
        /// </summary>
        public event EventHandler<DetectUpdateCompleteEventArgs> DetectUpdateComplete;

        /// <summary>
        /// <para>
        /// Occurs when this install requires elevation and Setup must spawn an elevated process to continue.
        /// </para>
        /// <para>
        /// Use the <see cref="ElevateEventArgs" /> to prevent the bundle from attempting to elevate.
        /// </para>
        /// </summary>
        public event EventHandler<ElevateEventArgs> Elevate;

        /// <summary>
        /// <para>
        /// Occurs when the Burn engine has encountered an error.
        /// </para>
        /// <para>
        /// Use the <see cref="ErrorEventArgs" /> to prevent the bundle from shutting down.
        /// </para>
        /// </summary>
        public event EventHandler<ErrorEventArgs> Error;

        /// <summary>
        /// <para>
        /// Occurs when execution of packages has begun.
        /// </para>
        /// <para>
        /// Use the <see cref="ExecuteBeginEventArgs" /> to prevent the bundle from shutting down.
        /// </para>
        /// </summary>
        public event EventHandler<ExecuteBeginEventArgs> ExecuteBegin;

        /// <summary>
        /// <para>
        /// Occurs after execution of planned packages has completed.
        /// </para>
        /// <para>
        /// Use the <see cref="ExecuteCompleteEventArgs" /> to prevent the system from restarting.
        /// </para>
        /// </summary>
        public event EventHandler<ExecuteCompleteEventArgs> ExecuteComplete;

        /// <summary>
        /// <para>
        /// Occurs when MSI detects files in use.
        /// </para>
        /// <para>
        /// Use the <see cref="ExecuteFilesInUseEventArgs" /> to specify an alternate action.
        /// </para>
        /// </summary>
        public event EventHandler<ExecuteFilesInUseEventArgs> ExecuteFilesInUse;

        /// <summary>
        /// <para>
        /// Occurs when an MSI message is about to be sent.
        /// </para>
        /// <para>
        /// Use the <see cref="ExecuteMsiMessageEventArgs" /> too prevent MSI from displaying its own UI.
        /// </para>
        /// </summary>
        public event EventHandler<ExecuteMsiMessageEventArgs> ExecuteMsiMessage;

        /// <summary>
        /// <para>
        /// Occurs before a package is executed.
        /// </para>
        /// <para>
        /// Use the <see cref="ExecutePackageBeginEventArgs" /> to prevent the package from being
        /// installed.
        /// </para>
        /// </summary>
        public event EventHandler<ExecutePackageBeginEventArgs> ExecutePackageBegin;

        /// <summary>
        /// <para>
        /// Occurs after a package has been executed.
        /// </para>
        /// <para>
        /// Use the <see cref="ExecutePackageCompleteEventArgs" /> to prevent the
        /// system from restarting.
        /// </para>
        /// </summary>
        public event EventHandler<ExecutePackageCompleteEventArgs> ExecutePackageComplete;

        /// <summary>
        /// <para>
        /// Occurs when a patch for a target product is about to be applied.
        /// </para>
        /// <para>
        /// Use the <see cref="ExecutePatchTargetEventArgs" /> to prevent the patch from being
        /// installed.
        /// </para>
        /// </summary>
        public event EventHandler<ExecutePatchTargetEventArgs> ExecutePatchTarget;

        /// <summary>
        /// <para>
        /// Occurs when the overall progress installation progress changes.
        /// </para>
        /// <para>
        /// Use the <see cref="ExecuteProgressEventArgs" /> to stop the bundle from shutting down.
        /// </para>
        /// </summary>
        public event EventHandler<ExecuteProgressEventArgs> ExecuteProgress;

        /// <summary>
        /// Occurs when planning of the installation begins.
        /// </summary>
        public event EventHandler<PlanBeginEventArgs> PlanBegin;

        /// <summary>
        /// Occurs when planning of the installation completes.
        /// </summary>
        public event EventHandler<PlanCompleteEventArgs> PlanComplete;

        /// <summary>
        /// Occurs when an MSI feature is planned.
        /// </summary>
        public event EventHandler<PlanMsiFeatureEventArgs> PlanMsiFeature;

        /// <summary>
        /// Occurs when a package is planned.
        /// </summary>
        public event EventHandler<PlanPackageBeginEventArgs> PlanPackageBegin;

        /// <summary>
        /// Occurs when a package is planned.
        /// </summary>
        public event EventHandler<PlanPackageCompleteEventArgs> PlanPackageComplete;

        /// <summary>
        /// <para>
        /// Occurs when a related bundle is planned.
        /// </para>
        /// <para>
        /// Use the <see cref="PlanRelatedBundleEventArgs" /> to change what action the bundle will peform.
        /// </para>
        /// </summary>
        public event EventHandler<PlanRelatedBundleEventArgs> PlanRelatedBundle;

        /// <summary>
        /// Occurs when an MSI package is planned.
        /// </summary>
        public event EventHandler<PlanTargetMsiPackageEventArgs> PlanTargetMsiPackage;

        /// <summary>
        /// <para>
        /// Occurs when progress occurs in the Burn engine.
        /// </para>
        /// <para>
        /// Use the <see cref="ProgressEventArgs" /> to stop the bundle from shutting down.
        /// </para>
        /// </summary>
        public event EventHandler<ProgressEventArgs> Progress;

        /// <summary>
        /// <para>
        /// Occurs when registration of the related bundle for this bundle has is about to begin.
        /// </para>
        /// <para>
        /// Use the <see cref="RegisterBeginEventArgs" /> to stop the bundle from shutting down.
        /// </para>
        /// </summary>
        public event EventHandler<RegisterBeginEventArgs> RegisterBegin;

        /// <summary>
        /// Occurs when the registration of the related bundle for this bundle has is complete.
        /// </summary>
        public event EventHandler<RegisterCompleteEventArgs> RegisterComplete;

        /// <summary>
        /// <para>
        /// Occurs when the source for a package is to be resolved.
        /// </para>
        /// <para>
        /// Use the <see cref="ResolveSourceEventArgs" /> to have the Burn engine download the source.
        /// </para>
        /// </summary>
        public event EventHandler<ResolveSourceEventArgs> ResolveSource;

        /// <summary>
        /// Occurs when the Burn Engine will restart.
        /// </summary>
        public event EventHandler<RestartRequiredEventArgs> RestartRequired;

        /// <summary>
        /// <para>
        /// Occurs when the Burn engine is shutting down.
        /// </para>
        /// <para>
        /// Use the ShutdownEventArgs to cancel the automatic restart when the Setup finishes.
        /// </para>
        /// </summary>
        public event EventHandler<ShutdownEventArgs> Shutdown;

        /// <summary>
        /// <para>
        /// Occurs when the Burn engine is shutting down.
        /// </para>
        /// <para>
        /// Use the <see cref="SystemShutdownEventArgs" /> to request using the system shutdown API to
        /// restart the machine.
        /// </para>
        /// </summary>
        public event EventHandler<SystemShutdownEventArgs> SystemShutdown;

        /// <summary>
        /// <para>
        /// Occurs when unregistration of the related bundle for this bundle has is about to begin.
        /// </para>
        /// <para>
        /// Use the <see cref="UnregisterBeginEventArgs" /> to stop the bundle from shutting down.
        /// </para>
        /// </summary>
        public event EventHandler<UnregisterBeginEventArgs> UnregisterBegin;

        /// <summary>
        /// Occurs when the unregistration of the related bundle for this bundle has is complete.
        /// </summary>
        public event EventHandler<UnregisterCompleteEventArgs> UnregisterComplete;

        #endregion
    }
}

using System;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Runtime.ConstrainedExecution;
using System.Security;

namespace CrtImplementationDetails
{
	//
	//  Module uninitializers provide a way for C++ modules to
	//  replicate the DllMain(DLL_PROCESS_DETACH) support from
	//  native dlls.
	//
	//  NOTES:
	//    Uninitializers are called in reverse order.
	//
	class ModuleUninitializer : Stack
	{
		// The ctor is private so that no other parts of the code can
		// instantiate their own ModuleUninitializer.
		[SecuritySafeCritical]
		private ModuleUninitializer()
		{
			// Both events go to the same handler, so cleanup can run on whichever fires first.
			EventHandler handler = new EventHandler(this.SingletonDomainUnload);

			//  When the AppDomain is unloaded, DomainUnload will fire so we don't miss
			//  invoking cleanup routines before the process dies.
			AppDomain.CurrentDomain.DomainUnload += handler;
			// If a finalizer blocks, then the domain unload event may not fire, so
			// we also register for process exit.
			AppDomain.CurrentDomain.ProcessExit += handler;
		}

		[SecurityCritical]
		static
		ModuleUninitializer()
		{
			_lock = new Object();
			// Created once per AppDomain from the static constructor; the private constructor
			// stops any other instance.
			_ModuleUninitializer = new ModuleUninitializer();
		}

		internal static ModuleUninitializer _ModuleUninitializer;
		static object _lock;

		[SecuritySafeCritical]
		internal void AddHandler(EventHandler handler)
		{
			bool lockTaken = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				// Taking the lock inside try with lockTaken lets finally release it only if it was
				// actually acquired.
				System.Threading.Monitor.Enter(ModuleUninitializer._lock, ref lockTaken);
				// Preparing the delegate ahead of time keeps it from needing JIT compilation
				// during unload.
				RuntimeHelpers.PrepareDelegate(handler);
				this.Push(handler);
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(ModuleUninitializer._lock);
				}
			}
		}

		[PrePrepareMethod]
		[SecurityCritical]
		private void SingletonDomainUnload(Object source, EventArgs arguments)
		{
			bool lockTaken = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				System.Threading.Monitor.Enter(ModuleUninitializer._lock, ref lockTaken);
				// Enumerating the Stack yields the newest handler first, so uninitializers run in
				// reverse order of registration.
				foreach (EventHandler handler in this)
				{
					handler(source, arguments);
				}
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(ModuleUninitializer._lock);
				}
			}
		}
	}
}

/*
 * Stand-in for the maker's application framework (application model, work items, security
 * scopes): only what the program calls. Run hands over to the program's Start.
 */
using System;

namespace Torderel.Framework.ConfigurationModel {
	/// <summary>
	/// Settings profile of an application; a program derives its own profile from it.
	/// </summary>
	public class ConfigurationProfile {
	}
}

namespace Torderel.Framework.WorkItemModel {
	/// <summary>
	/// Root of the objects an application shares while it runs.
	/// </summary>
	public class WorkItem {
	}
}

namespace Torderel.Framework.Security {
	public enum AuthorizationEntryScope {
		Client,
		Mandant
	}
}

namespace Torderel.Framework.ApplicationModel {
	public class SetupSettings {
		public string Name { get; set; }
	}

	public abstract class Application<TWorkItem> where TWorkItem : Torderel.Framework.WorkItemModel.WorkItem, new() {
		private readonly SetupSettings _setup = new SetupSettings();
		private readonly TWorkItem _rootWorkItem = new TWorkItem();

		public Torderel.Framework.ConfigurationModel.ConfigurationProfile ConfigurationProfile { get; set; }
		public SetupSettings Setup { get { return _setup; } }
		public TWorkItem RootWorkItem { get { return _rootWorkItem; } }

		/// <summary>
		/// runs the application: the derived class's Start does the work
		/// </summary>
		public void Run() {
			if (ConfigurationProfile == null) {
				ConfigurationProfile = new Torderel.Framework.ConfigurationModel.ConfigurationProfile();
			}
			Start();
		}

		protected abstract void Start();
	}
}

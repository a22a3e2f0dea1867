using System;

using RSSReader.Core.Modules;

namespace RSSReader.Core
{
	/// <summary>
	/// Item builder for RSS 1.0.
	/// </summary>
	public class RSS1ItemBuilder : RSSItemBuilder
	{
		/// <summary>
		/// Static and shared by all instances; these are the same module types the RSS 1.0 feed
		/// builder uses.
		/// </summary>
		private static IRSSModule[] modules = {new DCModule(), new SYModule()};

		/// <summary>
		/// Constructor of RSS1ItemBuilder.
		/// </summary>
		public RSS1ItemBuilder()
		{
		}

		/// <summary>
		/// Get RSS modules
		/// </summary>
		/// <returns>Array of RSS module.</returns>
		protected override IRSSModule[] GetRSSModules()
		{
			return RSS1ItemBuilder.modules;
		}
	}
}

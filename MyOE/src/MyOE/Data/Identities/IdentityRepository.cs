using System.Collections.Generic;
using System.Data;

using MyOE.Data;
using MyOE.UI;
using MyOE.UI.Controls;

namespace MyOE.Data.Identities
{
	/// <summary>
	/// Poster identities repository.
	/// </summary>
	public class IdentityRepository : Repository
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="param">param</param>
		public IdentityRepository(string param)
		{
			TableName = "PosterIdentity";
		}

		/// <summary>
		/// Default identity.
		/// </summary>
		public PosterIdentityItem DefaultIdentity {
			get { 
				if (Items == null || Items.Count == 0)
					return null;
				Item result = null;
				foreach (PosterIdentityItem id in Items) {
					// Every identity is compared, so when several share the stored ID the last one
					// in the list wins.
					if (id.ID == GlobalRepositories.Parameter["defaultidentity"])
						result = id;
				}
				if (result != null)
					return result as PosterIdentityItem;

				// With no stored match the first identity becomes the default and is persisted, so
				// this getter writes to the parameter store.
				GlobalRepositories.Parameter["defaultidentity"] = Items[0].ID;
				return Items[0] as PosterIdentityItem;
			}
			set {
				// Only the ID is stored; the setter does not check that the identity belongs to
				// this repository.
				GlobalRepositories.Parameter["defaultidentity"] = value.ID;
			}
		}
	
		/// <summary>
		/// Constructor (no params).
		/// </summary>
		public IdentityRepository() : this("") { }

		/// <summary>
		/// Get columns.
		/// </summary>
		/// <param name="ctrl">Control.</param>
		/// <returns>Columns.</returns>
		public override List<Column> GetColumns(ListCtrl ctrl) {
			// A single column keyed on id_display, which PosterIdentityItem also uses as Caption
			// and DisplayName.
			return new List<Column>(
				new Column[] { 
					new FullColumn("id_display", "id_display", "id_display", 100)
				}
			);
		}

		/// <summary>
		/// Create an item from reader.
		/// </summary>
		/// <param name="reader">Reader (DB).</param>
		/// <returns>Item created.</returns>
		public override Item CreateItemFromReader(IDataReader reader) {
			return new PosterIdentityItem(DatabaseHelper.CreateHashFromReader(reader), this);
		}
	}
}

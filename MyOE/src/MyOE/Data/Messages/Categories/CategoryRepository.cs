using System.Collections.Generic;
using System.Data;
using MyOE.UI.Controls;

namespace MyOE.Data.Messages.Categories
{
	/// <summary>
	/// Message categories over the "category" table; row 0 is 'None'. The argument is not used.
	/// </summary>
	public class CategoryRepository : Repository, ICategoryRepository
	{
		public CategoryRepository(string param)
		{
			TableName = "category";
		}

		public CategoryItem DefaultCategory
		{
			get { return GetItemFromField("id", "0") as CategoryItem; }
		}

		public new ICategoryItem this[string id]
		{
			get { return base[id] as ICategoryItem; }
		}

		public override Item CreateItemFromReader(IDataReader reader)
		{
			return new CategoryItem(DatabaseHelper.CreateHashFromReader(reader), this);
		}

		public override List<Column> GetColumns(ListCtrl ctrl)
		{
			List<Column> cols = new List<Column>();
			cols.Add(new FullColumn("name", "Categories", "Category", 100));
			return cols;
		}
	}

	/// <summary>
	/// Contact categories over the "contactcategory" table; row 0 is 'None'.
	/// </summary>
	public class ContactCategoryRepository : CategoryRepository
	{
		public ContactCategoryRepository(string param) : base(param)
		{
			TableName = "contactcategory";
		}
	}
}

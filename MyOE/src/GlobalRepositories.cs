using System;
using MyOE.Utils;
using MyOE.Data.Contacts;
using System.IO;
using System.Windows.Forms;
using MyOE.Data;
using MyOE.Data.Folders;
using MyOE.Data.Identities;
using MyOE.Data.Filters;
using MyOE.Data.Messages.Categories;
using MyOE.Data.Servers;
using MyOE.Data.Messages;
using System.Reflection;
using MyOE.Data.Events;

/// <summary>
/// Lazily created shared repositories and events that are global to the application.
/// </summary>
public static class GlobalRepositories
{
	 private static string _applicationFolder = null; 
     public static MyOE.Utils.Parameter Parameter = new MyOE.Utils.Parameter();

     public delegate void RepositoryItemEvent(MyOE.Data.RepositoryItem item);
	 static public event RepositoryItemEvent OnRepositoryItemBeforeCommit;
	 static public event RepositoryItemEvent OnRepositoryItemAfterCommit;


     /// <summary>
     /// Method called to signal that a repository item will be
     /// stored in the database
     /// </summary>
     /// <param name="item">Repository item that will be stored</param>
	 public static void FireRepositoryItemBeforeCommit(MyOE.Data.RepositoryItem item)
	 {
		 if( OnRepositoryItemBeforeCommit != null )
		 {
			 OnRepositoryItemBeforeCommit(item);
		 }
	 }




	 public static void FireRepositoryItemAfterCommit(MyOE.Data.RepositoryItem item)
	 {
		 if( OnRepositoryItemAfterCommit != null )
		 {
			 OnRepositoryItemAfterCommit(item);
		 }
	 }


	/// <summary>
    /// Folder of the running executable, ending with "\\"
    /// <seealso cref="ApplicationName">GlobalRepositories.ApplicationName</seealso>
    /// </summary>
    public static string ApplicationFolder 
    {
         get
         {
             // Cached after the first call, with the trailing backslash already added.
             if( _applicationFolder != null )
                 return _applicationFolder;
             _applicationFolder = Path.GetDirectoryName(ApplicationName) + "\\";
             return _applicationFolder;
         }
    }


    /// <summary>
    /// Name of the application with path e.g : D:\\MyOE.exe or C:\\Documents\\MyOE.exe
    /// </summary>
	 private static string _applicationName = null;
    public static string ApplicationName
    {
        get{ 
            if( _applicationName != null )
                return _applicationName;
            // The first module of the current process is its main executable.
            _applicationName = System.Diagnostics.Process.GetCurrentProcess().Modules[0].FileName;
            return _applicationName;
         }
    }


    /// <summary>
    /// Get the index folder path
    /// </summary>
    public static string IndexFolderPath
    {
        get
        {
            string myPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal).ToString();
            if (!myPath.EndsWith("\\"))
                myPath += "\\";
            return myPath + "Mail Indexing files";
        }
    }

    /// <summary>
    /// Create an instance of an Repository object from its name. This method is used
    /// by Repository system so Repository are able to have sub-Repositories.
    /// </summary>
    /// <param name="name">Full class name to create</param>
    /// <param name="ctorparam">Parameter list of the constructor. If you don't know what to put here you can add simply an empty array</param>
    /// <returns>item created, a Repository</returns>
	public static Repository CreateClassFromName(string name, object[] ctorparam)
	{
		try
		{
            // Null, empty and a single space all count as "no class".
            if (name == null || name == " " || name.Length == 0) return null;
            // The Contact CreateClassFromName was broken. This is a temprorary
            // hack to fix it until someone finds out the real problem with the
            // system
            if (name == typeof(ContactRepository).FullName)
            {
                return Contacts;
            }
            if (name == typeof(MyOE.Data.Filters.FilterRepository).FullName)
            {
                return Filters;
            }
            if( name== typeof( MyOE.Data.Messages.Categories.CategoryRepository ).FullName)
            {
                 return Categories;
            }
			Repository res;
            Type t = Type.GetType(name);
            // Any failure, such as an unknown type name making t null, is caught and reported as
            // null.
            res = (Repository)t.Assembly.CreateInstance( name, false, BindingFlags.CreateInstance , null, ctorparam, null, null);
			return res;
		}
        catch(Exception)
		{ 
             return null;
        }
	}

    /// <summary>
    /// Database path.
    /// </summary>
    public static string DatabasePath 
    { 
         get {
                string myPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal).ToString();
                if (!myPath.EndsWith("\\"))
                    myPath += "\\";
                return myPath + "My Mail Accounts.mdb";
              } 
    } 
	
    
    private static FilterRepository _filters = null;
    /// <summary>
    /// Repository of filters
    /// </summary>
	public static FilterRepository Filters
	{
		get
		{
            // The executing assembly object serves as the common lock for all the repository
            // getters.
            lock (System.Reflection.Assembly.GetExecutingAssembly())
            {
                if (_filters == null)
                {
                    _filters = new FilterRepository("");

                }
                // The list is reloaded whenever Items is null, even on an instance that already
                // exists.
                if( _filters.Items == null )
                {
                    _filters.CreateListFromDB();
                }               
                return _filters;
            }
		}
	}

    private static ContactGroupRepository _contactGroups = null;
    /// <summary>
    /// Repository of contact groups
    /// </summary>
    public static ContactGroupRepository ContactGroups
    {
        get
        {
            lock (System.Reflection.Assembly.GetExecutingAssembly())
            {
                if (_contactGroups == null)
                {
                    _contactGroups = new ContactGroupRepository("");

                }
                if (_contactGroups.Items == null)
                {
                    _contactGroups.CreateListFromDB();
                }
                return _contactGroups;
            }
        }
    }
	private static ContactRepository _contacts=null;
	public static ContactRepository Contacts
	{
		get
		{
            // The null test is made inside the lock, so only one instance is created and loaded.
            lock (System.Reflection.Assembly.GetExecutingAssembly())
            {
                if (_contacts == null)
                {
                    _contacts = new ContactRepository("");
                    _contacts.CreateListFromDB();
                }
            }
			return _contacts;
		}
	}

    private static EventsSourceRepository _eventsSource = null;
    public static EventsSourceRepository EventsSource
    {
        get
        {
            lock (System.Reflection.Assembly.GetExecutingAssembly())
            {
                if (_eventsSource == null)
                {
                    _eventsSource = new EventsSourceRepository();
                    _eventsSource.CreateListFromDB();
                }
            }
            return _eventsSource;
        }
    }
	
    private static IdentityRepository _identities = null;
    public static IdentityRepository Identities
    {
        get
        {
            // The instance is created and loaded under the common lock.
            lock (System.Reflection.Assembly.GetExecutingAssembly())
            {
                if (_identities == null)
                {
                    _identities = new IdentityRepository("");
                    _identities.CreateListFromDB();
                }
                return _identities;
            }
        }
    }
    private static CategoryRepository _category = null; 
    public static MyOE.Data.Messages.Categories.CategoryRepository Categories
    {
        get
        {
            lock (System.Reflection.Assembly.GetExecutingAssembly())
            {
                if (_category == null)
                {
                    _category = new CategoryRepository("");
                    _category.CreateListFromDB();
                }
            }
            // An empty category list is also reloaded, so each access with no categories queries
            // the database again.
            if (_category.Items == null || _category.Items.Count == 0)
            {
                _category.CreateListFromDB();
            }
            return _category ;
        }
    }
    // This is a hack, so that 2 distinct Category Trees can exist.
    private static ContactCategoryRepository _contactCategory = null;
    /// <summary>
    /// A category tree kept apart from Categories, loaded and reloaded in the same way.
    /// </summary>
    public static MyOE.Data.Messages.Categories.ContactCategoryRepository ContactCategories
    {
        get
        {
            lock (System.Reflection.Assembly.GetExecutingAssembly())
            {
                if (_contactCategory == null)
                {
                    _contactCategory = new ContactCategoryRepository("");
                    _contactCategory.CreateListFromDB();
                }
            }
            if (_contactCategory.Items == null || _contactCategory.Items.Count == 0)
            {
                _contactCategory.CreateListFromDB();
            }
            return _contactCategory;
        }
    }



    private static ServerRepository _servers = null;
    public static MyOE.Data.Servers.ServerRepository Servers
    {
        get
        {
            lock (System.Reflection.Assembly.GetExecutingAssembly())
            {
                // Load happens inside the lock, so other callers wait until the list is filled.
                if (_servers == null)
                {
                    _servers = new ServerRepository("");
                    _servers.CreateListFromDB();

                }
                return _servers;
            }
        }
    }
		
    private static FolderRepository _folders = null;
	public static FolderRepository Folders
	{
		get
		{
            lock (System.Reflection.Assembly.GetExecutingAssembly())
            {
                if (_folders == null)
                {
                    _folders = new FolderRepository("");
                    _folders.CreateListFromDB();
                }
            }
			return _folders;
		}
	}
     internal static void FireMessageItemMarkedAsReadChange(MyOE.Data.Messages.MessageItem messageItem)
     {
         throw new Exception("The method or operation is not implemented.");
     }
}

using System.Data;
using System.Data.Odbc;

using MyOE.Utils;
using MyOE.UI.Controls;

namespace MyOE.Data
{
  public delegate void AddItemHandler(IItem item, Repository source);
  /// <summary>
  /// Called once per item during enumeration; the bool result is left to the enumerating code.
  /// </summary>
  public delegate bool EnumerateItemsHandler(IDbConnection con, IItem item, IProgressNotification notification);

  /// <summary>
  /// The default provider
  /// To use a specific database, all you have to do is
  /// put all the sustem library dll that need to be automatically deployed
  /// into the sterClient folder.
  /// You must have:
  /// 1/ One Data.CreateDB dll that return a valid IDbConnection.
  /// 2/ One Data.CommandGenerator dll that generate database agnostic SQL command.
  /// Once these 2 dlls are here, the program should start....
  /// 
  /// MsSql which is bundled with SterClient has been tested !
  /// </summary>
  /// <example>
  /// For example, let's assume that ASqlDogFeedingSystem is a full database system with a builtin schema compatible with SterClient.
  /// In order to deploy this schema, you need to have a CreateDB function that create an IDbConnection.
  /// the CreateDB might look like this:
  /// 
  /// public IDbConnection CreateDB(string connection_string, string user, string password, global::Utils.IParameter param)
  /// {
  ///    ASqlDogFeedingSystem conn = new ASqlDogFeedingSystem();
  ///    conn.Create(connection_string, user, password);
  /// }
  /// After this you need to put Data.prefix dll inot your sterClient dir. Since our family name is "amazing" the dll name
  /// could be amazingCreateDB.dll. When Mapi.exe is started, it will load all *.dll matching the CreateDB.dll suffix, and get the prefix.
  /// The prefix is used then to see if this particular database is selected. In that case it will call this.CreateDB !
  /// 
  /// Everything works the same for the CommandGenerator, you need an ICommandGenerator inherited class an to write your own
  /// generation method, that suit your SQL server !
  /// </example>
  
  public interface IDataBase
  {

    /// <summary>
    /// Set the database parameters
    /// </summary>
    /// <param name="datasource"></param>
    /// <param name="user"></param>
    /// <param name="password"></param>
    void SetParameter(string datasource, string user, string password, IParameter param);

    /// <summary>
    /// Create the connection to the database and choose the appropriate provider.
    /// </summary>
    /// <returns>The opened connection to the database.</returns>
    IDbConnection CreateDBConnection();

    /// <summary>
    /// Compact the current database. Some database may not support this feature.
    /// </summary>
    void CompactDatabase();

    /// <summary>
    /// Validate and repair the current database. Some database may not support this feature.
    /// </summary>
    void ValidateDatabase();

    /// <summary>
    /// Create a select data adapter from a sql query.
    /// </summary>
    /// <param name="selectCommandText"></param>
    /// <param name="con"></param>
    /// <returns></returns>
    IDbDataAdapter CreateDataAdapter(string selectCommandText, IDbConnection con);

    /// <summary>
    /// return the database size in bytes.
    /// </summary>
    int DatabaseSize { get; }    
  }
}

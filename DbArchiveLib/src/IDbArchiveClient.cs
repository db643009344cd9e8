/*
 * Read-only view of an archive client: its user name, SID and Connection value.
 */
namespace DbArchiveLib
{
    public interface IDbArchiveClient
    {
        string UserName { get; }
        int SID { get; } 
        int Connection { get; }
    }
}

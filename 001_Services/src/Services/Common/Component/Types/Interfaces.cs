/*
 * Exposes a server's name and its numeric id as read-only properties.
 */
namespace Component
{
   internal interface IServerNameProp
   {
      string ServerName { get; }
 
      int IdServerName { get; }
   }
}

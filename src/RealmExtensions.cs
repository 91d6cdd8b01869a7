using System.Linq;
using Realms;

public static class RealmExtensions
{
  public static IQueryable<T> CaseInsensitiveContains<T>(this IQueryable<T> collection, string inputString, string fieldName) where T:RealmObject
 {
   // [c] makes the match case-insensitive; null input is searched as an empty string.
   return collection.Filter(fieldName + " CONTAINS[c] $0", inputString ?? "");
 }
}

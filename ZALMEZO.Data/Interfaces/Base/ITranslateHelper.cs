/*
 * Contract for resolving text by key, via a method or an indexer.
 */
namespace ZALMEZO.Data.Interfaces.Base;

public interface ITranslateHelper
{
    string Get(string key);
    string this[string key] { get; }
}

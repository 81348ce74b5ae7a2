/*
 * Contract for types exposing a settable long Id key.
 */
namespace ZALMEZO.Domain.Interfaces.Base
{
    public interface IEntity
    {
        long Id { get; set; }
    }
}

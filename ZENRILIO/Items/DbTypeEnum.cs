/*
 * Chooses the database engine, starting at 1; zero matches no member.
 */
using ZENRILIO.Extensions;
using System.ComponentModel.DataAnnotations;

namespace ZENRILIO.Items
{
    public enum DbTypeEnum { MSSQL = 1, POSTGRE }
}

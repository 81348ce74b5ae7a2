/*
 * Lists navigation directions; None is zero and so the default.
 */
using ZENRILIO.Extensions;

namespace ZENRILIO.Enums
{
    public enum ContainerNavigatorTypeEnum
    {
        None, Back, Next
    }
}

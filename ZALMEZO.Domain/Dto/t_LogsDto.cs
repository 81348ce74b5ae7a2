/*
 * Carries a numeric LogType with a user GUID and a device GUID on top of DtoBase.
 */
using System;
using ZALMEZO.Domain.Dto.Base;

namespace ZALMEZO.Domain.Dto;

public class t_LogsDto : DtoBase
{
    public int LogType { get; set; }

    public Guid UserObjectGuid { get; set; }

    public Guid DevicObjectGuid { get; set; }
}

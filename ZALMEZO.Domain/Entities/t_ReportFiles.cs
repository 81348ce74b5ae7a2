/*
 * Stores a report's raw bytes under its ReportGuid.
 */
using System;
using ZALMEZO.Domain.Entities.Base;

namespace ZALMEZO.Domain.Entities;

public class t_ReportFiles : EntityBase
{
    public Guid ReportGuid { get; set; }

    public byte[] ReportByte { get; set; }
}

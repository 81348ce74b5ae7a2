/*
 * Lists reports by ReportGuid, each with a ReportName and an OrderNum.
 */
using System;
using ZALMEZO.Domain.Entities.Base;

namespace ZALMEZO.Domain.Entities;

public class t_ReportLookup : EntityBase
{
    public Guid ReportGuid { get; set; }

    public int OrderNum { get; set; }

    public string ReportName { get; set; }
}

/*
 * Holds a lookup GUID plus a start and an end DateTime as one request.
 */
using System;

namespace ZALMEZO.Domain.Dto;

public class SearchLogManagementDto
{
    public Guid LookupGuid { get; set; }

    public DateTime StartDate { get; set; }

    public DateTime EndDate { get; set; }
}

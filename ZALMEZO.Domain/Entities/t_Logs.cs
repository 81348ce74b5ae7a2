/*
 * Stored log entry with a required LogType, user and device GUIDs checked by RequiredGuid, and
 * optional owner, friendly-name and transaction-owner strings.
 */
using System;
using System.ComponentModel.DataAnnotations;
using ZALMEZO.Common.Attributes;
using ZALMEZO.Domain.Entities.Base;

namespace ZALMEZO.Domain.Entities;

public class t_Logs : EntityBase
{
    [Required]
    public int LogType { get; set; }

    public string DeviceOwner { get; set; }

    [RequiredGuid]
    public Guid UserObjectGUID { get; set; }

    public string DeviceFriendlyName { get; set; }

    [RequiredGuid]
    public Guid DeviceObjectGUID { get; set; }

    public string TransactionOwner { get; set; }
}

/*
 * Names the installer's settings groups and prerequisite checks, each with a label shown to the
 * user. The first four members are settings groups and the rest are single checks. Values run from
 * zero in declaration order, up to ReqIIS06 at 14, so inserting a member shifts every later value
 * and anything stored as a number.
 */
using System;
using System.ComponentModel.DataAnnotations;
using ZENRILIO.Extensions;

namespace ZENRILIO.Enums
{
    public enum PrerequisitesTypeEnum
    {
        /// <summary>
        /// The member name and its display label differ; go by the member name when looking it up
        /// in code.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "ZENRILIO IIS Settings")] FTWIISSettings,
        [System.ComponentModel.DataAnnotations.Display(Name = "ZENRILIO Database Settings")] ZENRILIODatabaseSettings,
        [System.ComponentModel.DataAnnotations.Display(Name = "ZENRILIO Active Directory Settings")] ZENRILIOActiveDirectorySettings,
        [System.ComponentModel.DataAnnotations.Display(Name = "ZENRILIO Account Settings")] ZENRILIOAccountSettings,
        [System.ComponentModel.DataAnnotations.Display(Name = "Required min .Net Framework (@Version)")] ReqFW01,
        [System.ComponentModel.DataAnnotations.Display(Name = "Required min .NetCore (@Version)")] ReqFW02,
        [System.ComponentModel.DataAnnotations.Display(Name = "Required MSSQL Installed")] ReqMSSQL01,
        [System.ComponentModel.DataAnnotations.Display(Name = "Required min MSSQL Version (@Version)")] ReqMSSQL02,
        [System.ComponentModel.DataAnnotations.Display(Name = "Required MSSQL Folders")] ReqMSSQL03,
        /// <summary>
        /// The IIS checks ReqIIS01 to ReqIIS06 take values 9 to 14.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Required IIS Installed")] ReqIIS01,
        [System.ComponentModel.DataAnnotations.Display(Name = "Required min IIS Version (@Version)")] ReqIIS02,
        [System.ComponentModel.DataAnnotations.Display(Name = "Required IIS Service Installed")] ReqIIS03,
        [System.ComponentModel.DataAnnotations.Display(Name = "Required IIS Service Running")] ReqIIS04,
        [System.ComponentModel.DataAnnotations.Display(Name = "Required Website exists")] ReqIIS05,
        [System.ComponentModel.DataAnnotations.Display(Name = "Required Application Pool exists")] ReqIIS06
    }
}

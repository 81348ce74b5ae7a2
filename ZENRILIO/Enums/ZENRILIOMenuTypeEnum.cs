/*
 * Lists the installer menu steps in order, numbered 1 to 9, each with the label it shows.
 */
using System;
using System.ComponentModel.DataAnnotations;
using ZENRILIO.Extensions;

namespace ZENRILIO.Enums
{
    public enum ZENRILIOMenuTypeEnum
    {
        [Display(Name = "Welcome")] Welcome = 1,     
        [Display(Name = "Installation Type")] InstallationType,
        [Display(Name = "IIS Settings")] IISSettings,
        /// <summary>
        /// The explicit 4 matches what implicit numbering already gives after IISSettings (3), so
        /// the sequence has no gap.
        /// </summary>
        [Display(Name = "Database")] DatabaseSettings = 4,
        [Display(Name = "Active Directory")] ActiveDirectorySettings,
        [Display(Name = "Administrators")] AccountSettings,
        [Display(Name = "Prerequisites")] Prerequisites,
        [Display(Name = "Review")] FinalReview,
        [Display(Name = "Installation")] Installation
    }
}

/*
 * Base DTO with the key, 0/1 deleted and enabled flags, and creation and modification audit
 * fields, for DTOs that inherit it.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZALMEZO.Domain.Dto.Base
{
    public class DtoBase
    {
        [Key]
        public long Id { get; set; }

        /// <summary>
        /// Range(0, 1) makes validation reject any other integer.
        /// </summary>
        [Required]
        [Range(0, 1)]
        public int IsDeleted { get; set; }

        [Required]
        [Range(0, 1)]
        public int IsEnabled { get; set; }

        [Required]
        public DateTime CreatedAt { get; set; }

        public Guid CreatedBy { get; set; }

        public DateTime? ModifiedAt { get; set; }

        public Guid? ModifiedBy { get; set; }
    }
}

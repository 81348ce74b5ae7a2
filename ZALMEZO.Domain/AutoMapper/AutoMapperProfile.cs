/*
 * Registers two-way AutoMapper maps between each entity or item type and its DTO, so one profile
 * converts in both directions by matching member names.
 */
using AutoMapper;
using ZALMEZO.Common.Items;
using ZALMEZO.Domain.Dto;
using ZALMEZO.Domain.Entities;

namespace ZALMEZO.Domain.AutoMapper
{
    public class AutoMapperProfile : Profile
    {
        public AutoMapperProfile() 
        {
            CreateMap<t_Domains, t_DomainsDto>().ReverseMap();  
            CreateMap<t_Logs, t_LogsDto>().ReverseMap();
            CreateMap<t_Roles, t_RolesDto>().ReverseMap();
            CreateMap<t_RolesMap, t_RolesMapDto>().ReverseMap();
            CreateMap<t_Users, t_UsersDto>().ReverseMap();
            CreateMap<t_Settings, t_SettingsDto>().ReverseMap();
            CreateMap<t_Lookups, t_LookupsDto>().ReverseMap();
            CreateMap<t_EventLogs, t_EventLogsDto>().ReverseMap();
            // The one pair outside the t_ naming maps a common item type to its DTO, also in both
            // directions.
            CreateMap<ScreenPersonalizationItem, ScreenPersonalizationDto>().ReverseMap();
            CreateMap<t_ReleaseNotes, t_ReleaseNotesDto>().ReverseMap();    
        }
    }
}

/*
 * Holds a process-wide service provider built from the application's service collection and offers
 * static lookups on it. Create must run before any lookup, and services added to the collection
 * after Create are not in the provider.
 */
using System.ComponentModel;
using ZALMEZO.Data.Interfaces.Base;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace ZALMEZO.Data.Helpers
{
    public static class ServiceHelper
    {
        private static IServiceProvider ServiceProvider { get; set; }

        private static IContainer Container { get; set; }

        public static IServiceCollection Create(IServiceCollection services)
        {
            ServiceProvider = services.BuildServiceProvider();
            return services;
        }

        public static T GetService<T>()
        {
            // Returns null for an unregistered type, while GetRequiredService throws.
            return ServiceProvider.GetService<T>();
        }

        public static T GetRequiredService<T>()
        {
            return ServiceProvider.GetRequiredService<T>();
        }

        /// <summary>
        /// Returns the Value of the registered IOptions&lt;T&gt;.
        /// </summary>
        public static T GetOptions<T>() where T : class, new() => GetRequiredService<IOptions<T>>().Value;

        public static ITranslateHelper GetTranslateHelper()
        {
            return GetService<ITranslateHelper>();
        }

        public static IHttpContextAccessor GetHttpContextAccessor()
        {
            return GetService<IHttpContextAccessor>();
        }
    }
}

/*
 * Collects the options for the generated API docs. Extra document filters and a ReDoc callback are
 * stored here, to be applied later, not run at once. Both configuration methods return the same
 * instance, so calls chain, e.g. settings.AddDocumentFilter<F>().ConfigureReDoc(o => {}).
 */
using System;
using System.Collections.Generic;
using Aldavo.Labs.AspNetCore.ApiDocs.Filters;
using Swashbuckle.AspNetCore.ReDoc;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Aldavo.Labs.AspNetCore.ApiDocs.Configuration
{
    public class ApiDocsSettings
    {
        public string Title { get; set; } = "API Documentation";
        public string Description { get; set; } =  "API Specification made with ❤️ by Aldavo";

        /// <summary>
        /// Only one callback is kept; each ConfigureReDoc call replaces the previous one, and it
        /// stays null if never set.
        /// </summary>
        internal Action<ReDocOptions>? ConfigureReDocAction { get; private set; }
        /// <summary>
        /// Filters are kept in call order, and adding the same filter type twice gives two entries.
        /// </summary>
        internal List<FilterDescriptor> AdditionalDocumentFilter { get; } = new List<FilterDescriptor>();

        public ApiDocsAuthenticationMode AuthenticationMode { get; set; }
        public string? RoutePrefix { get; set; }

        /// <summary>
        /// Records the filter type with its constructor arguments as a FilterDescriptor without
        /// creating the filter; no arguments gives an empty array.
        /// </summary>
        public ApiDocsSettings AddDocumentFilter<TDocumentFilter>(params object[] arguments) where TDocumentFilter : IDocumentFilter
        {
            AdditionalDocumentFilter.Add(new FilterDescriptor{
                Type = typeof(TDocumentFilter),
                Arguments = arguments
            });
            return this;
        }

        public ApiDocsSettings ConfigureReDoc(Action<ReDocOptions> configureReDoc)
        {
            ConfigureReDocAction = configureReDoc;
            return this;
        }
    }
}

/*
 * Adds an x-tagGroups extension to the finished document, which ReDoc uses to group tags. Sections
 * and tags come from the docs attributes on each action. Only actions whose paths appear in this
 * document are counted, sections are sorted by name, and the tags in each section are
 * de-duplicated and sorted.
 */
using System.Linq;
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Models;
using Aldavo.Labs.AspNetCore.ApiDocs.Extensions;
using Aldavo.Labs.AspNetCore.ApiDocs.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Aldavo.Labs.AspNetCore.ApiDocs.Filters
{
    public class DocumentFilter : IDocumentFilter
    {
        public void Apply(OpenApiDocument swaggerDoc, DocumentFilterContext context)
        {
            // RelativePath lacks the leading slash, so "api/users/{id}" is matched as
            // "/api/users/{id}". Actions without a section attribute fall into "No Section".
            var apiClassifiers = context.ApiDescriptions
                .Where(a => swaggerDoc.Paths.ContainsKey($"/{a.RelativePath}"))
                .Select(a => a.ActionDescriptor.GetApiAttributes())
                .GroupBy(c => c.Section)
                .OrderBy(c => c.Key);

            var tagGroups = new OpenApiArray();

            foreach (var section in apiClassifiers)
            {
                var tags = new OpenApiArray();

                // For example, tags Users, Auth, Users in one section give Auth, Users.
                tags.AddRange(
                    section
                        .Select(c => c.MainTag)
                        .ToHashSet()
                        .OrderBy(n => n)
                        .Select(tag => new OpenApiString(tag))
                );

                // Each group is an object with the section name and its tag list.
                tagGroups.Add(
                    new OpenApiObject
                    {
                        { "name", new OpenApiString(section.Key) },
                        { "tags", tags }
                    }
                );
            }

            // Extensions.Add throws if the key already exists, so this must run only once per
            // document.
            swaggerDoc.Extensions.Add(
                "x-tagGroups",
                tagGroups
            );
        }
    }
}

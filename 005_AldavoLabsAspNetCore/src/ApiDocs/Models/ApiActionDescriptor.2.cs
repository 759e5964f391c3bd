namespace Aldavo.Labs.AspNetCore.ApiDocs.Models
{
    internal class ApiActionDescriptor
    {
        /// <summary>
        /// Never null when created by GetApiAttributes for controller actions, which fill in a
        /// default.
        /// </summary>
        public string Section { get; set; } = null!;
        public string MainTag { get; set; } = null!;
        public string? Name { get; set; }
    }
}

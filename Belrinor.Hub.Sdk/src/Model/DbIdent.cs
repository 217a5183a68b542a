using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Belrinor.Hub.Sdk.Model
{
    /// <summary>
    /// Base identity with a Guid key assigned at construction, so an object has an id before it is
    /// saved.
    /// </summary>
    public class DbIdent
    {
        /// <summary>
        /// Primary key, guid id of the object the object.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public System.Guid Id { get; set; }

        /// <summary>
        /// standard ctor
        /// </summary>
        public DbIdent()
        {
            Id = System.Guid.NewGuid();
        }
    }
}

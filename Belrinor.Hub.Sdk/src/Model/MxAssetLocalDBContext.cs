/*
 * Maps local asset records (file infos, folders, collections, collection sets, keywords, metadata)
 * and per-user links to hub ids onto one SQLite file through EF Core. The file name and folder
 * start from configuration and can be overridden by the constructor. OnConfiguring later turns
 * those two fields into the connection string. The main constructor creates the schema at once,
 * and OnModelCreating declares the tables, unique indexes, composite keys and many-to-many join
 * entities. The two save wrappers detach every tracked entity when a save fails, then rethrow the
 * error wrapped in MxAssetException.
 */
using Belrinor.Hub.Sdk.Common.Helpers;
using Belrinor.Hub.Sdk.SdkInterface;
using Microsoft.EntityFrameworkCore;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Belrinor.Hub.Sdk.Common.Log;
using Belrinor.Hub.Sdk.Common.Exceptions;

namespace Belrinor.Hub.Sdk.Model
{
    internal class MxAssetLocalDBContext : DbContext
    {
        public DbSet<DbIdent> DbIdentificator { get; set; }
        public DbSet<MxLocalFileInfo> MxAssetFileInfos { get; set; }
        public DbSet<MxAssetCollection> Collections { get; set; }
        public DbSet<MxAssetCollectionSet> CollectionSets { get; set; }
        public DbSet<LocalFileInfoMetaData> Metadata { get; set; }
        public DbSet<MxKeyword> Keywords { get; set; }
        public DbSet<MxAssetFolder> AssetFolders { get; set; }

        /// <summary>
        /// These three link tables use a composite key of hub id plus UserId, so the same hub id
        /// can be linked once for each user.
        /// </summary>
        public DbSet<JoinHubFileInfo> HubAssetIds { get; set; }
        public DbSet<JoinHubCollection> HubCollectionIds { get; set; }
        public DbSet<JoinHubCollectionSet> HubCollectionSetIds { get; set; }

        /// <summary>
        /// Field initializers run before any constructor body, so these defaults apply unless the
        /// constructor overwrites them, including under the options-based constructor.
        /// </summary>
        internal string dbPath = ConfigSettings.Instance.LocalDbFolder;
        /// <summary>
        /// The name is built from the environment and then has "_production" removed, e.g.
        /// environment "production" gives "mxlocalhub_production.db" and then "mxlocalhub.db",
        /// while "staging" stays "mxlocalhub_staging.db".
        /// </summary>
        internal string dbName = ("mxlocalhub_" + ConfigSettings.Instance.GetDeliveryEnvironmentName() + ".db").Replace("_production", "");
        
        /// <summary>
        /// A null argument keeps the configured default. Both fields must be set before
        /// EnsureCreated, because that call is what first triggers OnConfiguring, which reads them
        /// to build the path.
        /// </summary>
        public MxAssetLocalDBContext(string databaseFilename = null, string databasePath = null)
        {            
            if (databaseFilename != null)
                dbName = databaseFilename;
            if (databasePath != null)
                dbPath = databasePath;

            // The schema is created in the constructor (the SDK ships no migrations), so every
            // instance built this way opens the database file and has its tables before first use;
            // a failure here throws from the constructor.
            this.Database.EnsureCreated();
            
        }

        /// <summary>
        /// Chains to the main constructor with a fixed file name, so the database lands in the
        /// configured folder under that name and its schema is created immediately.
        /// </summary>
        public MxAssetLocalDBContext() : this("MxHUBMigrationDB.db")
        {
        }
        /// <summary>
        /// With external options, EnsureCreated is not called and OnConfiguring skips its SQLite
        /// setup, so the caller supplies the provider and must make sure the schema exists.
        /// </summary>
        public MxAssetLocalDBContext(DbContextOptions<MxAssetLocalDBContext> options) : base(options) { }
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            // Id is stored as TEXT and given a value when the row is added; the unique index on it
            // is declared separately below.
            modelBuilder.Entity<DbIdent>()
                .ToTable("DbIdentificator")
                .Property(i => i.Id).HasColumnType("TEXT").ValueGeneratedOnAdd();

            modelBuilder.Entity<DbIdent>().HasIndex(u => new { u.Id }).IsUnique(true);

            modelBuilder.Entity<MxLocalFileInfo>()
                .ToTable("LocalFileInfo");
            // A file name may appear only once per parent folder; a second insert with the same
            // pair fails on save, and SaveChangesOrRollbackOnError reports it as an existing path.
            modelBuilder.Entity<MxLocalFileInfo>().HasIndex(u => new { u.FileName, u.ParentFolderId }).IsUnique(true);

            modelBuilder.Entity<MxAssetFolder>()
                .ToTable("AssetFolder")
                .Property(i => i.IsImported).HasColumnType("bit");

            // The same one-per-parent rule applies to folders, keyed on NameAlias rather than the
            // folder's name.
            modelBuilder.Entity<MxAssetFolder>().HasIndex(u => new { u.NameAlias, u.ParentFolderId }).IsUnique(true);            
            modelBuilder.Entity<JoinHubFileInfo>()
                .ToTable("JoinHubFileInfo")
                .Property(f => f.LastSyncTime).HasColumnType("datetime2");

            modelBuilder.Entity<JoinHubFileInfo>()
                    .HasKey(pt => new { pt.HubContentId, pt.UserId });

            modelBuilder.Entity<JoinHubCollection>()
                .ToTable("JoinHubCollection")
                .Property(f => f.LastSyncTime).HasColumnType("datetime2");

            modelBuilder.Entity<JoinHubCollection>()
                    .HasKey(pt => new { pt.HubCollectionId, pt.UserId});

            modelBuilder.Entity<JoinHubCollectionSet>()
                .ToTable("JoinHubCollectionSet")
                .Property(f => f.LastSyncTime).HasColumnType("datetime2");

            modelBuilder.Entity<JoinHubCollectionSet>()
                    .HasKey(pt => new { pt.HubCollectionSetId, pt.UserId });                        

            modelBuilder.Entity<LocalFileInfoMetaData>()
                .ToTable("AssetMetaData");           

            modelBuilder.Entity<MxKeyword>()
                .ToTable("Keyword")
                .Property(f => f.CreationDate).HasColumnType("datetime2");

            // No ToTable call here, so EF Core's convention names the table after the DbSet
            // property, "Collections"; the same applies to collection sets.
            modelBuilder.Entity<MxAssetCollection>()
                .Property(f => f.CreationDate).HasColumnType("datetime2");

            modelBuilder.Entity<MxAssetCollectionSet>()
                .Property(f => f.CreationDate).HasColumnType("datetime2");
            // collections and collection sets
            modelBuilder.Entity<JoinCollectionAndCollectionSet>()
                .HasKey(pt => new { pt.CollectionId, pt.CollectionSetId });


            // Each relationship below is declared twice with the same navigation pair. EF Core
            // merges both into one relationship with this foreign key and a Restrict delete, so
            // deleting a collection or set that still has join rows fails until those rows are
            // removed.
            modelBuilder.Entity<JoinCollectionAndCollectionSet>()
                .HasOne(pt => pt.CollectionSet)
                .WithMany(t => t.Collections)
                .HasForeignKey(pt => pt.CollectionSetId);

            modelBuilder.Entity<JoinCollectionAndCollectionSet>()
                .HasOne(pt => pt.Collection)
                .WithMany(t => t.CollectionSets)
                .HasForeignKey(pt => pt.CollectionId);
            modelBuilder.Entity<JoinCollectionAndCollectionSet>()
                .HasOne(pt => pt.CollectionSet)
                .WithMany(t => t.Collections)
                .OnDelete(DeleteBehavior.Restrict);

            modelBuilder.Entity<JoinCollectionAndCollectionSet>()
                .HasOne(pt => pt.Collection)
                .WithMany(t => t.CollectionSets)
                .OnDelete(DeleteBehavior.Restrict);

            // collection sets and their parent collection sets
            modelBuilder.Entity<JoinCollectionSetAndCollectionSet>()
                 .HasKey(pt => new { pt.ChildCollectionSetId, pt.ParentCollectionSetId });


            // Child and parent both point at MxAssetCollectionSet, which gives a self-referencing
            // many-to-many; the Restrict deletes on both sides stop a set from being removed while
            // it still has parent or child links.
            modelBuilder.Entity<JoinCollectionSetAndCollectionSet>()
                .HasOne(pt => pt.ChildCollectionSet)
                .WithMany(p => p.ParentCollectionSets)
                .HasForeignKey(pt => pt.ChildCollectionSetId);

            modelBuilder.Entity<JoinCollectionSetAndCollectionSet>()
                .HasOne(pt => pt.ParentCollectionSet)
                .WithMany(t => t.ChildCollectionSets)
                .HasForeignKey(pt => pt.ParentCollectionSetId);
            modelBuilder.Entity<JoinCollectionSetAndCollectionSet>()
                .HasOne(pt => pt.ChildCollectionSet)
                .WithMany(p => p.ParentCollectionSets)
                .OnDelete(DeleteBehavior.Restrict);

            modelBuilder.Entity<JoinCollectionSetAndCollectionSet>()
                .HasOne(pt => pt.ParentCollectionSet)
                .WithMany(t => t.ChildCollectionSets)
                .OnDelete(DeleteBehavior.Restrict);

            // local file infos and collections
            modelBuilder.Entity<JoinLocalFileInfoAndCollection>()
                 .HasKey(pt => pt.Id);

            // Unlike the other joins, this one has a surrogate Id key rather than the pair, and no
            // Restrict delete is set, so EF Core's default delete behaviour applies to it.
            modelBuilder.Entity<JoinLocalFileInfoAndCollection>()
                .HasOne(pt => pt.Collection)
                .WithMany(p => p.Assets)
                .HasForeignKey(pt => pt.CollectionId);

            modelBuilder.Entity<JoinLocalFileInfoAndCollection>()
                .HasOne(pt => pt.LocalFileInfo)
                .WithMany(p => p.Collections)
                .HasForeignKey(pt => pt.LocalFileInfoId);                   

            // keywords and LocalFileInfo
            modelBuilder.Entity<JoinKeywordAndLocalFileInfo>()
                .HasKey(pt => new { pt.KeywordId, pt.LocalFileInfoId });


            // Keyword-to-file links use the same double declaration, giving a foreign key plus
            // Restrict delete on each side.
            modelBuilder.Entity<JoinKeywordAndLocalFileInfo>()
                .HasOne(pt => pt.Keyword)
                .WithMany(p => p.LocalFileInfos)
                .HasForeignKey(pt => pt.KeywordId);

            modelBuilder.Entity<JoinKeywordAndLocalFileInfo>()
                .HasOne(pt => pt.LocalFileInfo)
                .WithMany(t => t.Keywords)
                .HasForeignKey(pt => pt.LocalFileInfoId);
            modelBuilder.Entity<JoinKeywordAndLocalFileInfo>()
                .HasOne(pt => pt.Keyword)
                .WithMany(p => p.LocalFileInfos)
                .OnDelete(DeleteBehavior.Restrict);

            modelBuilder.Entity<JoinKeywordAndLocalFileInfo>()
                .HasOne(pt => pt.LocalFileInfo)
                .WithMany(t => t.Keywords)
                .OnDelete(DeleteBehavior.Restrict);

            // keywords and Collection
            modelBuilder.Entity<JoinKeywordAndCollection>()
                .HasKey(pt => new { pt.KeywordId, pt.CollectionId });


            modelBuilder.Entity<JoinKeywordAndCollection>()
                .HasOne(pt => pt.Keyword)
                .WithMany(p => p.Collections)
                .HasForeignKey(pt => pt.KeywordId);

            modelBuilder.Entity<JoinKeywordAndCollection>()
                .HasOne(pt => pt.Collection)
                .WithMany(t => t.Keywords)
                .HasForeignKey(pt => pt.CollectionId);
            modelBuilder.Entity<JoinKeywordAndCollection>()
                .HasOne(pt => pt.Keyword)
                .WithMany(p => p.Collections)
                .OnDelete(DeleteBehavior.Restrict);

            modelBuilder.Entity<JoinKeywordAndCollection>()
                .HasOne(pt => pt.Collection)
                .WithMany(t => t.Keywords)
                .OnDelete(DeleteBehavior.Restrict);

        }

        /// <summary>
        /// Runs only when no options were passed in. CreateDirectory does nothing if the folder
        /// exists; e.g. folder "C:\data" and name "mxlocalhub.db" give "Data
        /// Source=C:\data\mxlocalhub.db".
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder options)
        {
            if (!options.IsConfigured)
            {
                Directory.CreateDirectory(dbPath);
                options.UseSqlite("Data Source=" + Path.Combine(dbPath, dbName));
            }

        }

        /// <summary>
        /// Detaching every entry drops the pending Added, Modified and Deleted changes so a later
        /// SaveChanges does not retry them. Any entity objects the caller still holds become
        /// untracked.
        /// </summary>
        private void ResetContextState()
        {
            ChangeTracker.Entries()
                .Where(e => e.Entity != null).ToList()
                .ForEach(e => e.State = EntityState.Detached);
        }

        /// <summary>
        /// On failure the context is cleared first so it stays usable, and then the error is
        /// mapped. Any inner message containing "UNIQUE" becomes FilePathAlreadyExistsException,
        /// even when the violated index is the folder one. Every other error becomes
        /// DatabaseException carrying the outer message.
        /// </summary>
        public void SaveChangesOrRollbackOnError()
        {
            try
            {
                SaveChanges();
            }
            catch (Exception ex)
            {
                ResetContextState();
                if(ex.InnerException != null)
                {
                    if (ex.InnerException.Message.ToString().Contains("UNIQUE"))
                    {
                        throw new MxAssetException("", new FilePathAlreadyExistsException("Asset path already exists"));
                    }
                }
                throw new MxAssetException("",new DatabaseException(ex.Message));
            }
        }

        /// <summary>
        /// The async variant has no "UNIQUE" check, so a duplicate file or folder surfaces here as
        /// a plain DatabaseException rather than FilePathAlreadyExistsException.
        /// </summary>
        public async Task SaveChangesAsyncOrRollbackOnError()
        {
            try
            {
                await SaveChangesAsync();
            }
            catch (Exception ex)
            {
                ResetContextState();
                throw new MxAssetException("",new DatabaseException(ex.Message));
            }
        }
    }
}

/*
 * Exposes each entity as a DbSet and adds the two mappings the conventions do not cover: the
 * composite key of StudyDiagnosis and the one-to-many link from a report to its versions.
 */
using Microsoft.EntityFrameworkCore;

namespace Melteria.Pacs.EntityFrameworkCore;

public class PacsDbContext(DbContextOptions<PacsDbContext> options) : DbContext(options)
{
    public DbSet<Branch> Branches => Set<Branch>();
    public DbSet<LocalUser> LocalUsers => Set<LocalUser>();
    public DbSet<ModalityGroup> ModalityGroups => Set<ModalityGroup>();
    public DbSet<Diagnosis> Diagnoses => Set<Diagnosis>();
    public DbSet<Study> Studies => Set<Study>();
    public DbSet<StudyFile> StudyFiles => Set<StudyFile>();
    public DbSet<StudyDiagnosis> StudyDiagnoses => Set<StudyDiagnosis>();
    public DbSet<StoredFile> StoredFiles => Set<StoredFile>();
    public DbSet<StudyReport> StudyReports => Set<StudyReport>();
    public DbSet<ReportVersion> ReportVersions => Set<ReportVersion>();
    public DbSet<StudyArrivalSubscription> StudyArrivalSubscriptions => Set<StudyArrivalSubscription>();
    public DbSet<AutoAssignPerformingPhysician> AutoAssignPerformingPhysicians => Set<AutoAssignPerformingPhysician>();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // With the pair as key, linking the same diagnosis to a study twice fails on save.
        modelBuilder.Entity<StudyDiagnosis>().HasKey(x => new { x.StudyId, x.DiagnosisId });
        // WithOne() takes no lambda because ReportVersion has no navigation back to its report.
        modelBuilder.Entity<StudyReport>().HasMany(x => x.Versions).WithOne().HasForeignKey(x => x.StudyReportId);
    }
}

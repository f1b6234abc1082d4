// The contract namespaces that pages use without a using of their own.
global using Melteria.Masterdata;
global using Melteria.Masterdata.ModalityGroup;
global using Melteria.Masterdata.Users;
global using Melteria.Pacs;
global using Melteria.Pacs.Application.Contracts;
global using Melteria.Pacs.Pacs.Study;
global using Melteria.Pacs.Studies;
global using Volo.Abp.Authorization;
global using Melteria.Pacs.AutoAssignPerformingPhysicians;

// The studies worklist: the filters of the form, the studies table with each row's actions (each
// only with its permission from the view) and the buttons for the selected rows.
$(function () {
    var form = $('#study-form');
    var table = $('#StudiesTable');
    var today = new Date(Date.now() - new Date().getTimezoneOffset() * 60000).toISOString().slice(0, 10);
    var priorities = ['Normal', 'High', 'Urgent'];
    var query = function (values) { return '?' + $.param(values); };

    // [text, shown for the study, its URL, true to open it in a new tab, what to do with the modal's answer]
    var actions = [
        ['Patient history', true, function (s) { return '/Pacs/Studies/PatientHistoryModal/Index?PatientId=' + s.patientRecordId; }],
        ['Note', hasViewStudyNotesPermission, function (s) { return '/Pacs/Studies/StudyNoteModal?StudyId=' + s.id; }],
        ['Suspend', hasCanSuspendStudyPermission, function (s) { return '/Pacs/Studies/SuspendModal?StudyId=' + s.id; }],
        ['Suspend details', function (s) { return s.suspended; }, function (s) { return '/Pacs/Studies/SuspendDetailsModal' + query({ SuspendedData: JSON.stringify(s.suspendedData) }); }],
        ['Assign', hasCanAssignStudyToUserPermission, function (s) { return '/Pacs/Studies/AssignToUserModal?IsMultiple=false&StudyIds=' + s.id; }],
        ['Priority', hasCanChangePriorityPermission, function (s) { return '/Pacs/Studies/ChangePriorityModal?StudyIds=' + s.id; }],
        ['Diagnoses', hasCanAddEditDiagnosisPermission, function (s) { return '/Pacs/Studies/Diagnosis/Index?StudyId=' + s.id; }],
        ['Files', hasDownloadFilesPermission, function (s) { return '/Pacs/Studies/ManageFilesModal?StudyId=' + s.id; }],
        ['Upload files', hasUploadFilesPermission, function (s) { return '/Pacs/Studies/UploadFilesModal?StudyIds=' + s.id; }],
        ['Edit', hasUpdateStudyPermission, function (s) { return '/Pacs/Studies/Edit/Index?Id=' + s.id; }],
        ['AI result', hasShowAIColumnsPermission, function (s) { return '/Pacs/Studies/AIResultModal?StudyId=' + s.id; }],
        ['Versions', hasCanShowVersionsPermission, function (s) { return '/Reporting/VersionsModal/Index' + query({ DicomStudyId: s.dicomStudyId, DicomPatientId: s.dicomPatientId, StudyId: s.id }); }],
        ['Report editor', hasCanOpenReportEditorPermission, function (s) { return '/Reporting/Editor/Index?WopiAction=edit&Id=' + s.id; }, true],
        ['Word', hasCanOpenReportEditorPermission, function (s) { return '/Reporting/Editor/Word?WopiAction=edit&Id=' + s.id; }, true],
        ['Consult', hasCanConsultAnotherDoctorPermission, function (s) { return '/Pacs/Studies/ConsultModal' + query({ StudyId: s.id, StudyCode: s.accessionNumber || '', PatientName: s.patientName }); }],
        ['Subscribe', hasSubscribeToStudyPermission, function (s) { return '/Pacs/Studies/SubscribeModal?StudyId=' + s.id; }],
        ['Split', hasCanSplitStudiesPermission, function (s) { return '/Pacs/Studies/SplitStudyModal?StudyId=' + s.id; }],
        ['Download series', hasDownloadStudyPermission, function (s) { return '/Pacs/Downloads/SeriesSelectorModal' + query({ DicomStudyId: s.dicomStudyId }); }, false,
            function (s, seriesIds) {
                if (typeof pacs.downloadSeries === 'function') {
                    pacs.downloadSeries(s.dicomStudyId, seriesIds);
                }
            }]
    ];

    function menu(s) {
        var items = actions.filter(function (a) { return typeof a[1] === 'function' ? a[1](s) : a[1]; }).map(function (a) {
            var link = $('<a class="dropdown-item">').text(a[0]).attr('href', a[2](s));
            if (a[3]) {
                link.attr('target', '_blank');
            } else {
                link.on('click', function (e) {
                    e.preventDefault();
                    pacs.openModal(a[2](s), a[4] ? function (answer) { a[4](s, answer); } : reload);
                });
            }
            return $('<li>').append(link);
        });
        return $('<div class="dropdown">').append(
            '<button type="button" class="btn btn-sm btn-primary dropdown-toggle" data-bs-toggle="dropdown">Actions</button>',
            $('<ul class="dropdown-menu">').append(items));
    }

    function row(s) {
        return [$('<input type="checkbox" class="form-check-input study-select">').val(s.id), s.patientName, s.studyDate.replace('T', ' ').slice(0, 16),
            s.modality, s.branchName, $('#studyStatus option[value="' + s.status + '"]').text(), priorities[s.priority], s.studyDescription, menu(s)];
    }

    function load(skip) {
        $('#ignoreDateFilterNotice').toggle($('#ignoreDateFilter').is(':checked'));
        var all = $('<input type="checkbox" class="form-check-input">').on('change', function () {
            table.find('.study-select').prop('checked', this.checked);
        });
        return pacs.loadList(form, table, [all, 'Patient', 'Study date', 'Modality', 'Branch', 'Status', 'Priority', 'Description', ''], row, skip);
    }

    function reload() {
        return load(table.data('skip') || 0);
    }

    function defaults() {
        $('#study-date-range').val(today + ' - ' + today);
        if (hasRestrictedToOwnStudiesOnlyPermission) {
            $('#restrictedToOwnStudiesOnly').prop('checked', true).prop('disabled', true);
        }
    }

    // Opens the modal at url(ids of the selected rows, joined by ',') once rows are selected.
    function forSelection(url) {
        return function (e) {
            e.preventDefault();
            var ids = table.find('.study-select:checked').map(function () { return this.value; }).get();
            if (!ids.length) {
                return alert('Select one or more studies first.');
            }
            pacs.openModal(url(ids.join(',')), reload);
        };
    }

    $('#btnSearch').on('click', function () { load(0); });
    $('#btnClear').on('click', function () {
        form[0].reset();
        defaults();
        load(0);
    });
    $('#btnMore').on('click', function () { $('.showmore').toggle(); });
    $('#btnUploadFilesSelected').on('click', forSelection(function (ids) { return '/Pacs/Studies/UploadFilesModal?StudyIds=' + ids; }));
    $('#merge-studies-btn-main').on('click', forSelection(function () { return '/Pacs/Studies/MergeStudiesModal'; }));
    $('#btnUploadDicom').on('click', function (e) {
        e.preventDefault();
        pacs.openModal('/Pacs/UploadStudyModal', reload);
    });
    if (hasCanAssignStudyToUserPermission) {
        $('<button type="button" class="btn btn-outline-primary me-1" id="btnAssignSelected">Assign selected</button>').appendTo('.card-actions')
            .on('click', forSelection(function (ids) { return '/Pacs/Studies/AssignToUserModal?IsMultiple=true&StudyIds=' + ids; }));
    }
    if (hasCanChangePriorityPermission) {
        $('<button type="button" class="btn btn-outline-primary me-1" id="btnPrioritySelected">Priority of selected</button>').appendTo('.card-actions')
            .on('click', forSelection(function (ids) { return '/Pacs/Studies/ChangePriorityModal?StudyIds=' + ids; }));
    }

    defaults();
    load(0);
});

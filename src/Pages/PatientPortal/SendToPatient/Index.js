// Send to patient: the studies of the filters; with ShowPatientPortalIcon a row opens the patient
// info modal.
$(function () {
    var form = $('#study-form');
    var table = $('#StudiesTable');

    function row(s) {
        var send = hasShowPatientPortalIconPermission
            ? $('<button type="button" class="btn btn-sm btn-primary"><i class="fa fa-paper-plane"></i> Send</button>').on('click', function () {
                pacs.openModal('/PatientPortal/SendToPatient/PatientInfoModal/Index?StudyId=' + s.id);
            })
            : '';
        return [s.patientName, s.patientId, s.studyDate.replace('T', ' ').slice(0, 16), s.modality, s.branchName,
            $('#studyStatus option[value="' + s.status + '"]').text(), s.studyDescription, send];
    }

    function load() {
        return pacs.loadList(form, table, ['Patient', 'Patient id', 'Study date', 'Modality', 'Branch', 'Status', 'Description', ''], row, 0);
    }

    if (hasRestrictedToOwnStudiesOnlyPermission) {
        $('#restrictedToOwnStudiesOnly').prop('checked', true).prop('disabled', true);
    }
    $('#btnSearch').on('click', load);
    $('#btnClear').on('click', function () {
        form[0].reset();
        $('#restrictedToOwnStudiesOnly').prop('checked', hasRestrictedToOwnStudiesOnlyPermission);
        load();
    });
    $('#btnMore').on('click', function () { $('.showmore').toggle(); });
    load();
});

// Fills the scan studies table of the patient history modal with the patient's studies.
(function () {
    function load() {
        var table = document.getElementById('scanStudiesTable');
        var patientId = document.getElementById('patientId').value;
        var columns = [['studyDate', 'Study date'], ['modality', 'Modality'], ['studyDescription', 'Description'],
            ['accessionNumber', 'Accession number'], ['branchName', 'Branch'], ['status', 'Status']];
        fetch('/Pacs/Studies/PatientHistoryModal/Index?handler=List&PatientId=' + encodeURIComponent(patientId), { credentials: 'same-origin' })
            .then(function (response) { return response.json(); })
            .then(function (result) {
                var head = table.createTHead().insertRow();
                columns.forEach(function (column) {
                    head.appendChild(document.createElement('th')).textContent = column[1];
                });
                var body = table.createTBody();
                result.items.forEach(function (study) {
                    var row = body.insertRow();
                    columns.forEach(function (column) {
                        var value = study[column[0]] || '';
                        row.insertCell().textContent = column[0] === 'studyDate' ? value.replace('T', ' ') : value;
                    });
                });
            });
    }
    // Loaded into the worklist the table is already there; opened as a page it follows this script.
    if (document.readyState === 'loading') {
        document.addEventListener('DOMContentLoaded', load);
    } else {
        load();
    }
})();

// Saved filters: the worklist form's values, kept in the browser's localStorage under a name asked
// for by SaveFilterModal; choosing a name in SavedFiltersList fills the form back and searches.
$(function () {
    var key = 'pacs.savedStudyFilters';
    var saved = function () { return JSON.parse(localStorage.getItem(key) || '{}'); };
    var fields = function () { return $('#study-form').find('input[id], select[id]').not('#SavedFiltersList'); };

    function list() {
        var select = $('#SavedFiltersList');
        select.find('option:not(:first)').remove();
        Object.keys(saved()).forEach(function (name) { select.append($('<option>').val(name).text(name)); });
    }

    $('#btnSaveFilter').on('click', function () {
        pacs.openModal('/Pacs/Filters/SaveFilterModal').then(function (modal) {
            $('#pacsModalHolder form').off('submit').on('submit', function (e) {
                e.preventDefault();
                var values = {};
                fields().each(function () { values[this.id] = this.type === 'checkbox' ? this.checked : $(this).val(); });
                var filters = saved();
                filters[$(this).find('[name=FilterName]').val().trim()] = values;
                localStorage.setItem(key, JSON.stringify(filters));
                list();
                modal.hide();
            });
        });
    });

    $('#SavedFiltersList').on('change', function () {
        var values = saved()[this.value];
        if (!values) {
            return;
        }
        fields().each(function () {
            if (this.id in values) {
                this.type === 'checkbox' ? $(this).prop('checked', values[this.id]) : $(this).val(values[this.id]);
            }
        });
        $('#btnSearch').trigger('click');
    });

    list();
});

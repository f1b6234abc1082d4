// Scripts shared by the worklist pages: the program's modal pages (Layout = null) open in the
// current page, and their forms post in the background.
var pacs = pacs || {};
(function () {
    function readText(response) {
        return response.text().then(function (text) {
            if (!response.ok) {
                throw new Error(text || response.statusText);
            }
            return { text: text, json: (response.headers.get('content-type') || '').indexOf('json') >= 0 };
        });
    }

    // Fills table from the page's List handler, 25 studies from skip, with the filters of form: each
    // field by its name (or id), ticked boxes as true, empty and "null" values left out. headers
    // name the columns; row(study) gives a row's cells (text, or elements). Prev/Next step the pages;
    // the table keeps its skip in data('skip').
    pacs.loadList = function (form, table, headers, row, skip) {
        var params = new URLSearchParams({ handler: 'List', skipCount: skip, maxResultCount: 25 });
        $(form).find('input, select').each(function () {
            var value = this.type === 'checkbox' ? (this.checked ? 'true' : '') : $(this).val();
            [].concat(value || []).forEach(function (v) {
                if (v.trim() !== '' && v !== 'null') {
                    params.append(this.name || this.id, v.trim());
                }
            }, this);
        });
        return fetch(location.pathname + '?' + params, { credentials: 'same-origin' }).then(readText).then(function (answer) {
            var result = JSON.parse(answer.text);
            var cells = function (tag, values) {
                return $('<tr>').append(values.map(function (v) { return $(tag).append(typeof v === 'object' ? v : document.createTextNode(v ?? '')); }));
            };
            var step = function (text, to, enabled) {
                return $('<button type="button" class="btn btn-sm btn-outline-secondary ms-1">').text(text).prop('disabled', !enabled)
                    .on('click', function () { pacs.loadList(form, table, headers, row, to); });
            };
            $(table).data('skip', skip).empty().append($('<thead>').append(cells('<th>', headers)),
                $('<tbody>').append(result.items.map(function (s) { return cells('<td>', row(s)); })),
                $('<tfoot>').append($('<tr>').append($('<td>').attr('colspan', headers.length).append(
                    result.totalCount ? (skip + 1) + '-' + (skip + result.items.length) + ' / ' + result.totalCount : 'No studies',
                    step('Prev', skip - 25, skip > 0), step('Next', skip + 25, skip + 25 < result.totalCount)))));
            return result;
        }).catch(function (error) { alert(error.message); });
    };

    // Loads the modal page at url and shows the modal it holds. A form in it posts to its action;
    // a successful post closes the modal and hands the answer (parsed when JSON) to onResult.
    pacs.openModal = function (url, onResult) {
        return fetch(url, { credentials: 'same-origin' }).then(readText).then(function (page) {
            var holder = document.getElementById('pacsModalHolder');
            if (!holder) {
                holder = document.createElement('div');
                holder.id = 'pacsModalHolder';
                document.body.appendChild(holder);
            }
            $(holder).html(page.text);
            var modal = bootstrap.Modal.getOrCreateInstance(holder.querySelector('.modal'));
            $(holder).find('form').on('submit', function (e) {
                e.preventDefault();
                fetch(this.action, { method: 'POST', body: new FormData(this), credentials: 'same-origin' })
                    .then(readText)
                    .then(function (answer) {
                        modal.hide();
                        if (onResult) {
                            onResult(answer.json ? JSON.parse(answer.text) : answer.text);
                        }
                    })
                    .catch(function (error) { alert(error.message); });
            });
            modal.show();
            return modal;
        }).catch(function (error) { alert(error.message); });
    };
})();

// Downloads the archive of each series through the engine proxy and lists each download, with its
// state, in the download status panel, which it opens.
pacs.downloadSeries = function (dicomStudyId, seriesIds) {
    var panel = document.getElementById('downloadStatus');
    $(panel).css('display', '');
    bootstrap.Offcanvas.getOrCreateInstance(panel).show();
    return Promise.all((seriesIds || []).map(function (seriesId) {
        var name = dicomStudyId + '-' + seriesId + '.zip';
        var line = $('<li class="list-group-item"></li>').text(name + ': downloading').appendTo($(panel).find('ul.list-group'));
        return fetch('/api/Pacs/dicomengine/series/' + encodeURIComponent(seriesId) + '/archive', { credentials: 'same-origin' })
            .then(function (response) {
                if (!response.ok) {
                    throw new Error(response.status + ' ' + response.statusText);
                }
                return response.blob();
            })
            .then(function (blob) {
                var link = document.createElement('a');
                link.href = URL.createObjectURL(blob);
                link.download = name;
                document.body.appendChild(link);
                link.click();
                link.remove();
                setTimeout(function () { URL.revokeObjectURL(link.href); }, 1000);
                line.text(name + ': done');
            })
            .catch(function (error) { line.text(name + ': failed (' + error.message + ')'); });
    }));
};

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

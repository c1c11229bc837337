/*
 PxUploadify v2.1.4, plugin jQuery milik PxUploader.
 Tanpa Flash: memakai input file milik kontrol (px_fileInputDiv, fileInput) dan
 mengirim berkas dengan XMLHttpRequest, memakai setting yang dirender PxUploader.
*/
(function ($) {
    $.fn.uploadify = function (settings) {
        var s = $.extend({ auto: true, multi: false, sizeLimit: 0, fileExt: '', scriptData: {}, folder: '' }, settings);
        return this.each(function () {
            var input = this, $input = $(this);
            var exts = $.map(s.fileExt.split(';'), function (e) {
                e = $.trim(e).replace(/^\*/, '');
                return (e && e != '.*') ? e : null;
            });
            if (s.multi)
                $input.attr('multiple', 'multiple');
            if (exts.length)
                $input.attr('accept', exts.join(','));
            if (s.visibleBtn) {
                $('<label class="pxuploadifyButton"/>').attr('for', input.id).text(s.buttonText).insertBefore($input);
                $('#px_fileInputDiv').show();
            }
            var $queue = $('<div class="pxuploadifyQueue"/>').insertAfter($input);

            // tambahkan query ke alamat script
            function url(query) {
                return s.script + (s.script.indexOf('?') < 0 ? '?' : '&') + query;
            }

            function error(file, d) {
                if (s.onError)
                    s.onError(null, input.id, file, d);
            }

            // kirim berkas satu per satu, lalu onAllComplete
            function upload(files, i) {
                if (i >= files.length) {
                    input.value = '';
                    if (s.onAllComplete)
                        s.onAllComplete(null, input.id, null, null, {});
                    return;
                }
                var file = files[i];
                var next = function () { upload(files, i + 1); };
                if (s.sizeLimit && file.size > s.sizeLimit) {
                    error(file, { type: 'File Size', sizeLimit: s.sizeLimit });
                    return next();
                }
                var bar = $('<div class="pxuploadifyProgressBar"/>').css('background-color', s.progressBarColor);
                $('<div class="pxuploadifyQueueItem"/>').text(file.name)
                    .append($('<div class="pxuploadifyProgress"/>').append(bar)).appendTo($queue);

                var data = new FormData();
                $.each(s.scriptData, function (k, v) { data.append(k, v); });
                data.append('folder', s.folder);
                data.append('Filedata', file);
                var xhr = new XMLHttpRequest();
                xhr.upload.onprogress = function (e) {
                    if (e.lengthComputable)
                        bar.css('width', Math.round(e.loaded * 100 / e.total) + '%');
                };
                xhr.onload = function () {
                    if (xhr.status != 200) {
                        error(file, { type: 'HTTP', status: xhr.status });
                        return next();
                    }
                    bar.css('width', '100%');
                    // cek berkas yang tersimpan, supaya CompleteUpload di server jalan
                    $.ajax({
                        type: 'GET',
                        dataType: 'text',
                        url: url('EventType=AllComplete&FileName=' + encodeURIComponent(s.scriptData.id + file.name) + '&FileSize=' + file.size),
                        error: function (x) { error(file, { type: 'HTTP', status: x.status }); },
                        complete: next
                    });
                };
                xhr.onerror = function () {
                    error(file, { type: 'HTTP', status: xhr.status });
                    next();
                };
                xhr.open('POST', url('CheckSaveFile=1'));
                xhr.send(data);
            }

            $input.change(function () {
                if (s.auto && input.files.length)
                    upload(input.files, 0);
            });
        });
    };
})(jQuery);

<?php
// Stand-in for the MarkScan setup server, as a router script for PHP's built-in server:
//   php -S 127.0.0.1:8089 -t DOCROOT stubs/setup-server.php
// dbjob.php?job=getBuild&version=V answers "build=N\r\n", N being the highest build
// among DOCROOT/Archive/V_N_MarkScan.zip (V with "_" for "."); every other path is DOCROOT's own file.
if (parse_url($_SERVER['REQUEST_URI'], PHP_URL_PATH) !== '/dbjob.php') {
    return false;
}
if (($_GET['job'] ?? '') === 'getBuild') {
    $builds = [];
    $prefix = str_replace('.', '_', $_GET['version'] ?? '') . '_';
    foreach (glob($_SERVER['DOCUMENT_ROOT'] . '/Archive/' . $prefix . '*_MarkScan.zip') as $file) {
        $build = substr(basename($file), strlen($prefix), -strlen('_MarkScan.zip'));
        if (ctype_digit($build)) {
            $builds[] = (int)$build;
        }
    }
    if ($builds) {
        echo 'build=' . max($builds) . "\r\n";
    }
}

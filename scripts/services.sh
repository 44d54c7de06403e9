# The services that the program and its tests reach on this machine: the SQL Server stand-in of
# stubs/ (on the port of src/App.config) and vsftpd for the FTP uploads. Sourced from the project's
# root by scripts/start.sh and .ci/run.
SQL_PORT=14330
FTP_URL=ftp://127.0.0.1:2121/upload/

# $1: an optional SQL file of rows for the stand-in.
iniciar_servicos() {
    RUN_DIR=$(mktemp -d /tmp/telbenia.XXXXXX)
    chmod 755 "$RUN_DIR"
    mkdir -p "$RUN_DIR/ftp/upload" "$RUN_DIR/tmp" /var/run/vsftpd/empty
    chmod 777 "$RUN_DIR/ftp/upload"
    dotnet build stubs/SqlServerStandIn -o "$RUN_DIR/standin" -v q -nologo || return 1
    dotnet "$RUN_DIR/standin/SqlServerStandIn.dll" $SQL_PORT sql/schema.sql $1 &
    STANDIN_PID=$!
    vsftpd scripts/vsftpd.conf -oanon_root="$RUN_DIR/ftp" &
    VSFTPD_PID=$!
    for porta in $SQL_PORT 2121; do
        for i in $(seq 50); do
            (exec 3<>/dev/tcp/127.0.0.1/$porta) 2>/dev/null && break
            sleep 0.2
        done
    done
}

parar_servicos() {
    kill $STANDIN_PID $VSFTPD_PID 2>/dev/null || true
    wait $STANDIN_PID $VSFTPD_PID 2>/dev/null || true
    rm -rf "$RUN_DIR"
}
